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
            // Counts only entries whose Titel attribute is present and non-blank after trimming;
            // entries without a title or with whitespace only are left out. Descendants means
            // Anmerkungen containers at any depth are included.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Anmerkungen").Elements("Anmerkung").Where((aNote) => aNote.Attribute("Titel") != null && aNote.Attribute("Titel").Value.Trim() != "").Select((aNote) => aNote.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetNoteTitleEnumerations();
            // Counting and then calling ToArray enumerates the provider's sequence twice, so both
            // must see the same items for the count to match Source.
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            // SetEditor runs last, after both counts and Source are assigned.
            SetEditor();
        }
    }

    class EntryTitlesEditor : MultiItemSelectListEditor
    {
        public EntryTitlesEditor(TextBlock theTarget)
        {
            Title = "Bemerkungen - Glossar";
            InitializeEditor(theTarget);
        }

        public override void StartEditor()
        {
            // Same rule as for notes: only Begriff entries with a non-blank Titel are counted.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Glossar").Elements("Begriff").Where((aEntry) => aEntry.Attribute("Titel") != null && aEntry.Attribute("Titel").Value.Trim() != "").Select((aEntry) => aEntry.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetEntryTitleEnumerations();
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            SetEditor();
        }
    }

    class AbbreviationTitlesEditor : MultiItemSelectListEditor
    {
        public AbbreviationTitlesEditor(TextBlock theTarget)
        {
            Title = "Bemerkungen - Abkürzungen";
            InitializeEditor(theTarget);
        }

        public override void StartEditor()
        {
            // Same rule: only Abkuerzung entries with a non-blank Titel are counted.
            NumberOfSourceItems = MedicalRecordProvider.Instance.Emergencys.Descendants("Abkuerzungen").Elements("Abkuerzung").Where((aAbbreviation) => aAbbreviation.Attribute("Titel") != null && aAbbreviation.Attribute("Titel").Value.Trim() != "").Select((aAbbreviation) => aAbbreviation.Attribute("Titel")).Count();
            IEnumerable<string> items = EmergencyEnumerationListProvider.Instance.GetAbbreviationTitleEnumerations();
            NumberOfSourceEnumerations = items.Count();
            Source = items.ToArray();
            SetEditor();
        }
    }
}
