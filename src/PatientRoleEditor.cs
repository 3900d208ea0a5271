/*
 * Gathers the Titel of each Anweisung inside Rolle under every Mime element. It counts all
 * occurrences and passes the sorted distinct titles to a multi-item edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class PatientRoleEditor : MultiItemEditListEditor
   {

      public PatientRoleEditor(TextBlock theTarget)
      {
         Title = @"Mime - Rolle";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // The structure matches the make-up editor's query, but follows Rolle instead of
         // Darstellung. Only direct children are read, and titles that are blank after trimming
         // are dropped.
         var XStatements = from XPatient in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Mime"))
                           from XRole in XPatient.Elements(XName.Get(@"Rolle"))
                           from XStatement in XRole.Elements(XName.Get(@"Anweisung"))
                           where (XStatement.Attribute(XName.Get(@"Titel")) is not null && XStatement.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                           select XStatement.Attribute(XName.Get(@"Titel"));

         // Repeats are included here, so this can exceed NumberOfSourceEnumerations.
         NumberOfSourceItems = XStatements.Count();

         // Deduplication goes through the comparer rather than XAttribute reference equality.
         // Sorting uses the culture-aware default comparer, and the query runs again for each
         // Count() and ToArray().
         var sTitles = from XStatement in XStatements.Distinct(new AttributeValueEqualityComparer())
                       orderby XStatement.Value
                       select XStatement.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
