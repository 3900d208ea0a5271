/*
 * Prepares the single-choice sex selector. The records are only counted, and the choices come from
 * the enumeration provider's sex list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class PatientSexEditor : SingleItemSelectListEditor
   {

      public PatientSexEditor(TextBlock theTarget)
      {
         Title = @"Mime - Geschlecht";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         var XIds = from XPatient in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Mime"))
                    select XPatient.Attribute(XName.Get(@"Geschlecht"));

         // This counts every Mime element, whether or not it has a Geschlecht attribute, because
         // the projected null values are not filtered.
         NumberOfSourceItems = XIds.Count();
         NumberOfSourceEnumerations = XIds.Count();

         var sIdEnumerations = EmergencyEnumerationListProvider.Instance.GetSexIdEnumerations();

         // The enumeration count reflects the provider list, not the values present in the
         // records.
         NumberOfSourceEnumerations = sIdEnumerations.Count();

         Source = sIdEnumerations.ToArray<string>();

         SetEditor();
      }
   }
}
