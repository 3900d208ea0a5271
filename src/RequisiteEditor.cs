/*
 * Collects the titles of Gegenstand elements directly under each Requisiten element. It counts
 * every occurrence and offers the sorted distinct titles in a multi-item edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class RequisiteEditor : MultiItemEditListEditor
   {

      public RequisiteEditor(TextBlock theTarget)
      {
         Title = @"Requisiten - Gegenstände";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // No qualification filter applies here. Any Gegenstand with a title that is non-blank
         // after trimming counts, and the title keeps its original spacing.
         var XObjects = from XRequisites in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Requisiten"))
                        from XObject in XRequisites.Elements(XName.Get(@"Gegenstand"))
                        where (XObject.Attribute(XName.Get(@"Titel")) is not null && XObject.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                        select XObject.Attribute(XName.Get(@"Titel"));

         // Example: two records listing the same prop title give 2 here and one entry in Source.
         NumberOfSourceItems = XObjects.Count();

         // The comparer stands in for XAttribute reference equality, and the culture-aware orderby
         // sets the list order. Being deferred, the query is re-evaluated by both Count() and
         // ToArray().
         var sTitles = from XObject in XObjects.Distinct(new AttributeValueEqualityComparer())
                       orderby XObject.Value
                       select XObject.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
