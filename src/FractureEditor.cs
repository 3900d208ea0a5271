/*
 * Prepares the single-choice fracture editor. The records are scanned only to count non-blank
 * Fraktur attributes on Verletzungen elements under Befund. The offered choices come from the
 * enumeration provider's fracture list, not from the records.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class FractureEditor : SingleItemSelectListEditor
   {

      public FractureEditor(TextBlock theTarget)
      {
         Title = @"Befund - Verletzungen: Fraktur";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Both steps use Descendants, so Verletzungen is found at any depth below Befund, not
         // only as a direct child. Fraktur values that are blank after trimming are skipped.
         var XIds = from XEmergency in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Befund"))
                    from XInjurys in XEmergency.Descendants(XName.Get(@"Verletzungen"))
                    where (XInjurys.Attribute(XName.Get(@"Fraktur")) is not null && XInjurys.Attribute(XName.Get(@"Fraktur")).Value.Trim().Equals(string.Empty) is not true)
                    select XInjurys.Attribute(XName.Get(@"Fraktur"));

         NumberOfSourceItems = XIds.Count();

         // NumberOfSourceEnumerations counts this provider list, so it need not match the values
         // actually found in the records.
         var sIdEnumerations = EmergencyEnumerationListProvider.Instance.GetFractureIdEnumerations();

         NumberOfSourceEnumerations = sIdEnumerations.Count();

         Source = sIdEnumerations.ToArray<string>();

         SetEditor();
      }
   }
}
