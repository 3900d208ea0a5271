/*
 * A list editor for the note titles of the emergency record: StartEditor counts the titled
 * Anmerkung elements, takes the note title enumerations as the source, and only then calls
 * SetEditor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    class NoteTitlesEditor : MultiItemSelectListEditor
    {
        public NoteTitlesEditor(TextBlock theTarget)
        {
            Title = "Bemerkungen - Anmerkungen";
            InitializeEditor(theTarget);
        }

        public override void StartEditor()
        {
            // Only Anmerkung elements whose Titel is present and not blank are counted, so a blank
            // title is left out.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Anmerkungen").Elements("Anmerkung").Where((aNote) => aNote.Attribute("Titel") != null && aNote.Attribute("Titel").Value.Trim() != "").Select((aNote) => aNote.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetNoteTitleEnumerations();
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            SetEditor();
        }
    }
}
