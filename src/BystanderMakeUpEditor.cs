/*
 * Gathers the Titel attribute of every Anweisung in the Darstellung children of Mime elements,
 * removes duplicates with AttributeValueEqualityComparer, sorts them by value and passes the
 * strings as Source to the multi-item list editor base.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class BystanderMakeUpEditor : MultiItemEditListEditor
   {
      public BystanderMakeUpEditor( TextBlock theTarget )
      {
         Title = "Mime - Darstellung";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aStatement in MedicalRecordProvider.Instance.Studys.Descendants( "Mime" ).Elements( "Darstellung" ).Elements( "Anweisung" )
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
