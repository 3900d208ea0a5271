/*
 * Collects the Titel attribute of each Anweisung inside the Rolle child elements of Mime, removes
 * duplicates with AttributeValueEqualityComparer, sorts them and sets the strings as Source for
 * the multi-item list editor base.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class BystanderRoleEditor : MultiItemEditListEditor
   {
      public BystanderRoleEditor( TextBlock theTarget )
      {
         Title = "Mime - Rolle";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // Rolle here is a child element, not the Rolle attribute that BystanderPartEditor reads.
         // With no null filter, the sort needs every Anweisung to carry a Titel.
         var all_items = from aStatement in MedicalRecordProvider.Instance.Studys.Descendants( "Mime" ).Elements( "Rolle" ).Elements( "Anweisung" )
                         select aStatement.Attribute( "Titel" );
         NumberOfSourceItems = all_items.Count();

         var unique_items = from aTitle in all_items.Distinct( new AttributeValueEqualityComparer() )
                            orderby aTitle.Value
                            select aTitle;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aTitle in unique_items
                    select aTitle.Value ).ToArray();

         SetEditor();
      }
   }
}
