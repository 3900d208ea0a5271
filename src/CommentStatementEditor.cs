/*
 * Supplies the multi-line text editor with the sorted text of every Bemerkung element directly
 * under a Kommentar element in Studys, with duplicates removed.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class CommentStatementEditor : MultiLineTextEditor
   {
      public CommentStatementEditor( TextBlock theTarget )
      {
         Title = "Kommentar - Bemerkung";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aStatement in MedicalRecordProvider.Instance.Studys.Descendants( "Kommentar" ).Elements( "Bemerkung" )
                         select aStatement;
         NumberOfSourceItems = all_items.Count();

         // The queries are deferred, so this Count and the ToArray below each walk the XML again.
         // Value is the concatenated text of the element and all its descendants.
         var unique_items = from aStatement in all_items.Distinct( new ElementValueEqualityComparer() )
                            orderby aStatement.Value
                            select aStatement;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aStatement in unique_items
                    select aStatement.Value ).ToArray();

         SetEditor();
      }
   }
}
