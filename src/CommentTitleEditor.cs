/*
 * Lists the Titel attribute of the first Bemerkung in each Kommentar element under Studys as
 * choices for a single-item editable list. Unlike the other list editors here, it applies no
 * sorting.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class CommentTitleEditor : SingleItemEditListEditor
   {
      public CommentTitleEditor( TextBlock theTarget )
      {
         Title = "Kommentar - Titel";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aComment in MedicalRecordProvider.Instance.Studys.Descendants( "Kommentar" )
                         select aComment.Elements( "Bemerkung" ).First().Attribute( "Titel" );
         NumberOfSourceItems = all_items.Count();

         var unique_items = all_items.Distinct( new AttributeValueEqualityComparer() );
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aTitle in unique_items
                    select aTitle.Value ).ToArray();

         SetEditor();
      }
   }
}
