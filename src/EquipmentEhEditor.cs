/*
 * Fills the multi-item edit list for EH equipment. StartEditor scans the loaded emergency records
 * for equipment items whose qualification is EH. It counts every matching title occurrence and
 * then passes the sorted distinct titles to the editor as its source.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class EquipmentEhEditor : MultiItemEditListEditor
   {

      public EquipmentEhEditor(TextBlock theTarget)
      {
         Title = @"Ausrüstung - Erste-Hilfe (EH)";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Ausruestung elements are matched at any depth, but Gegenstand only as a direct child.
         // Qualifikation must equal "EH" exactly, including case and spacing, and whitespace-only
         // titles are skipped.
         var XObjects = from XEquipment in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Ausruestung"))
                        from XObject in XEquipment.Elements(XName.Get(@"Gegenstand"))
                        where (XObject.Attribute(XName.Get(@"Titel")) is not null && XObject.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                        where (XObject.Attribute(XName.Get(@"Qualifikation")) is not null && XObject.Attribute(XName.Get(@"Qualifikation")).Value == "EH")
                        select XObject.Attribute(XName.Get(@"Titel"));

         // This counts every occurrence, repeats across records included. Because the query is
         // deferred, this call and each later Count() or ToArray() rescan the document.
         NumberOfSourceItems = XObjects.Count();

         // Without the comparer, Distinct would treat every XAttribute object as distinct. The
         // orderby uses the default culture-aware string comparer.
         var sTitles = from XObject in XObjects.Distinct(new AttributeValueEqualityComparer())
                       orderby XObject.Value
                       select XObject.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
