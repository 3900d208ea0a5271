/*
 * A list editor for the glossary entry titles of the emergency record: StartEditor counts the
 * titled Begriff elements, takes the entry title enumerations as the source, and only then calls
 * SetEditor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace TorneNex.SymeLix
{
    class EntryTitlesEditor : MultiItemSelectListEditor
    {
        public EntryTitlesEditor(TextBlock theTarget)
        {
            Title = "Bemerkungen - Glossar";
            InitializeEditor(theTarget);
        }

        public override void StartEditor()
        {
            // Only Begriff elements whose Titel is present and not blank are counted, so a blank
            // title is left out.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Glossar").Elements("Begriff").Where((aEntry) => aEntry.Attribute("Titel") != null && aEntry.Attribute("Titel").Value.Trim() != "").Select((aEntry) => aEntry.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetEntryTitleEnumerations();
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            SetEditor();
        }
    }
}
