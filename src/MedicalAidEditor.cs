/*
 * Builds the measures list from Massnahme elements under Massnahmen. Each entry joins the title
 * and the qualification into one string, so the same measure under two qualifications appears as
 * two entries. The formatted strings are counted, deduplicated, sorted and handed to a multi-item
 * edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class MedicalAidEditor : MultiItemEditListEditor
   {

      public MedicalAidEditor(TextBlock theTarget)
      {
         Title = @"Hilfeleistungen - Maßnahmen";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Both Titel and Qualifikation must be present and non-blank after trimming, yet the
         // formatted text uses their untrimmed values.
         var XMedialAids = from XActions in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Massnahmen"))
                           from XMedialAid in XActions.Elements(XName.Get(@"Massnahme"))
                           where (XMedialAid.Attribute(XName.Get(@"Titel")) is not null &&
                                 XMedialAid.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true &&
                                 XMedialAid.Attribute(XName.Get(@"Qualifikation")) is not null &&
                                 XMedialAid.Attribute(XName.Get(@"Qualifikation")).Value.Trim().Equals(string.Empty) is not true)
                           select string.Format("{0} ({1})", XMedialAid.Attribute(XName.Get(@"Titel")).Value, XMedialAid.Attribute(XName.Get(@"Qualifikation")).Value);

         // Example: Titel "Verband" with Qualifikation "EH" in two records and "San" in one gives
         // 3 here. After Distinct, it gives two entries, "Verband (EH)" and "Verband (San)".
         NumberOfSourceItems = XMedialAids.Count();

         // The values are already strings, so the default ordinal, case-sensitive equality is
         // enough and no attribute comparer is needed. The orderby is still culture-aware.
         var sMedialAids = from sMedialAid in XMedialAids.Distinct()
                           orderby sMedialAid
                           select sMedialAid;

         NumberOfSourceEnumerations = sMedialAids.Count();

         Source = sMedialAids.ToArray<string>();

         SetEditor();
      }
   }
}
