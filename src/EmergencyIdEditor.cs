/*
 * Lists the distinct Name attribute values of the Emergencys elements, sorted, as choices for a
 * single-item editable list.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Windows.Controls;

   internal class EmergencyIdEditor : SingleItemEditListEditor
   {
      public EmergencyIdEditor( TextBlock theTarget )
      {
         Title = "Kenndaten - ID";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aEmergency in MedicalRecordProvider.Instance.Emergencys
                         select aEmergency.Attribute( "Name" );
         NumberOfSourceItems = all_items.Count();

         // Emergencies without a Name were counted above but are dropped here, before Distinct, so
         // a null attribute never reaches the Value read in the sort.
         var unique_items = from aId in all_items.Where( aAttr => aAttr != null ).Distinct( new AttributeValueEqualityComparer() )
                            orderby aId.Value
                            select aId;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aId in unique_items
                    select aId.Value ).ToArray();

         SetEditor();
      }
   }
}
