/*
 * Builds the same sorted set of distinct emergency Titel values as EmergencyTitleEditor but passes
 * it to the MultiItemSelectListEditor base.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Windows.Controls;

   internal class EmergencyTitlesEditor : MultiItemSelectListEditor
   {
      public EmergencyTitlesEditor( TextBlock theTarget )
      {
         Title = "Notfallarten - Notfallarten";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // Every element of Emergencys counts toward NumberOfSourceItems, including one without a
         // Titel, whose null attribute is still an item.
         var all_items = from aEmergency in MedicalRecordProvider.Instance.Emergencys
                         select aEmergency.Attribute( "Titel" );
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
