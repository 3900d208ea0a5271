/*
 * Offers the ages already recorded on Mime elements as the entries of a single-item edit list. All
 * Mime elements are counted, and the distinct Alter values are sorted as text.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class PatientAgeEditor : SingleItemEditListEditor
   {

      public PatientAgeEditor(TextBlock theTarget)
      {
         Title = @"Mime - Alter";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         var XAges = from XPatient in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Mime"))
                     select XPatient.Attribute(XName.Get(@"Alter"));

         // This counts every Mime element, including those without an Alter attribute, because the
         // null results are removed only in the next query.
         NumberOfSourceItems = XAges.Count();

         // Ages sort as text, so "10" comes before "9". Unlike the title editors, blank values are
         // not filtered out.
         var sAges = from XAge in XAges.Where(a => a != null).Distinct(new AttributeValueEqualityComparer())
                     orderby XAge.Value
                     select XAge.Value;

         NumberOfSourceEnumerations = sAges.Count();

         Source = sAges.ToArray<string>();

         SetEditor();
      }
   }
}
