/*
 * Collects the Titel of each Aussage element inside Verletzungen under every Befund. It counts all
 * of these occurrences and passes the sorted distinct titles to a multi-item edit list.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using System.Xml.Linq;

namespace TorneNex.SymeLix
{

   internal class InjurysEditor : MultiItemEditListEditor
   {

      public InjurysEditor(TextBlock theTarget)
      {
         Title = @"Befund - Verletzungen";

         InitializeEditor(theTarget);
      }

      public override void StartEditor()
      {
         // After Befund, only direct children are followed, so Aussage elements nested deeper
         // inside Verletzungen are not read.
         var XStatements = from XEmergency in MedicalRecordProvider.Instance.Emergencys.Descendants(XName.Get(@"Befund"))
                           from XInjurys in XEmergency.Elements(XName.Get(@"Verletzungen"))
                           from XStatement in XInjurys.Elements(XName.Get(@"Aussage"))
                           where (XStatement.Attribute(XName.Get(@"Titel")) is not null && XStatement.Attribute(XName.Get(@"Titel")).Value.Trim().Equals(string.Empty) is not true)
                           select XStatement.Attribute(XName.Get(@"Titel"));

         // Example: three records holding the same statement title give NumberOfSourceItems 3 but
         // only one entry in Source.
         NumberOfSourceItems = XStatements.Count();

         // Distinct and orderby are deferred, so the Count() and ToArray() below each redo the
         // deduplication and sort over the whole document.
         var sTitles = from XStatement in XStatements.Distinct(new AttributeValueEqualityComparer())
                       orderby XStatement.Value
                       select XStatement.Value;

         NumberOfSourceEnumerations = sTitles.Count();

         Source = sTitles.ToArray<string>();

         SetEditor();
      }
   }
}
