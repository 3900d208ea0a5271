/*
 * Collects the Titel of each Anweisung inside Darstellung under every Mime element. It counts
 * these occurrences and offers the sorted distinct titles to a multi-item edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class PatientMakeUpEditor : MultiItemEditListEditor
   {

      public PatientMakeUpEditor(TextBlock theTarget)
      {
         Title = @"Mime - Darstellung";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // Only direct children are followed below Mime. An Anweisung under Rolle is left to the
         // role editor, and one with a title that is blank after trimming is skipped.
         var XStatements = from XPatient in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Mime"))
                           from XMakeUp in XPatient.Elements(XName.Get(@"Darstellung"))
                           from XStatement in XMakeUp.Elements(XName.Get(@"Anweisung"))
                           where (XStatement.Attribute(XName.Get(@"Titel")) is not null && XStatement.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                           select XStatement.Attribute(XName.Get(@"Titel"));

         // Example: one instruction title used for five patients counts as 5 here and yields one
         // Source entry.
         NumberOfSourceItems = XStatements.Count();

         // The comparer replaces reference equality of XAttribute objects. Count() and ToArray()
         // below each re-run this deferred query.
         var sTitles = from XStatement in XStatements.Distinct(new AttributeValueEqualityComparer())
                       orderby XStatement.Value
                       select XStatement.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
