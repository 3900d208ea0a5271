/*
 * A list editor for the abbreviation titles of the emergency record: StartEditor counts the
 * record's titled Abkuerzung elements, takes the title enumerations as the selectable source, and
 * only then calls SetEditor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    class AbbreviationTitlesEditor : MultiItemSelectListEditor
    {
        public AbbreviationTitlesEditor(TextBlock theTarget)
        {
            Title = "Bemerkungen - Abkürzungen";
            InitializeEditor(theTarget);
        }

        public override void StartEditor()
        {
            // Only Abkuerzung elements whose Titel is present and not blank are counted, so an
            // element with Titel=" " is left out.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Abkuerzungen").Elements("Abkuerzung").Where((aAbbreviation) => aAbbreviation.Attribute("Titel") != null && aAbbreviation.Attribute("Titel").Value.Trim() != "").Select((aAbbreviation) => aAbbreviation.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetAbbreviationTitleEnumerations();
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            SetEditor();
        }
    }
}
