/*
 * Gathers the titles of Gegenstand elements directly under each RUD element. It counts every
 * occurrence and offers the sorted distinct titles in a multi-item edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class MakeUpEditor : MultiItemEditListEditor
   {

      public MakeUpEditor(TextBlock theTarget)
      {
         Title = @"Notfalldarstellung - Gegenstände";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Unlike the equipment editors, no Qualifikation filter applies, so every title under RUD
         // that is non-blank after trimming is taken.
         var XObjects = from XEmergency in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"RUD"))
                        from XObject in XEmergency.Elements(XName.Get(@"Gegenstand"))
                        where (XObject.Attribute(XName.Get(@"Titel")) is not null && XObject.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                        select XObject.Attribute(XName.Get(@"Titel"));

         // This counts duplicates across records, while the next count covers only distinct
         // titles.
         NumberOfSourceItems = XObjects.Count();

         // The comparer replaces XAttribute reference equality, and sorting uses the culture-aware
         // default string comparer.
         var sTitles = from XObject in XObjects.Distinct(new AttributeValueEqualityComparer())
                       orderby XObject.Value
                       select XObject.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
