/*
 * Offers the distinct Titel attribute values of the Emergencys elements, sorted, as choices in a
 * single-item editable list.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Windows.Controls;

   internal class EmergencyTitleEditor : SingleItemEditListEditor
   {
      public EmergencyTitleEditor( TextBlock theTarget )
      {
         Title = "Kenndaten - Titel";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aEmergency in MedicalRecordProvider.Instance.Emergencys
                         select aEmergency.Attribute( "Titel" );
         NumberOfSourceItems = all_items.Count();

         // Unlike EmergencyIdEditor, this has no null filter, so the Value read in the sort needs
         // every emergency to carry a Titel.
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
