/*
 * Lists the distinct Rolle attribute values found on Mime elements under Studys, sorted, as the
 * choices of a single-item editable list.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class BystanderPartEditor : SingleItemEditListEditor
   {
      public BystanderPartEditor( TextBlock theTarget )
      {
         Title = "Mime - Person";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aBystander in MedicalRecordProvider.Instance.Studys.Descendants( "Mime" )
                         select aBystander.Attribute( "Rolle" );
         // This counts every Mime element, with or without Rolle, because nulls are dropped only
         // before Distinct. For example, five Mime elements of which two lack Rolle give
         // NumberOfSourceItems 5 and at most 3 enumerations.
         NumberOfSourceItems = all_items.Count();

         var unique_items = from aPart in all_items.Where( anItem => anItem != null ).Distinct( new AttributeValueEqualityComparer() )
                            orderby aPart.Value
                            select aPart;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aPart in unique_items
                    select aPart.Value ).ToArray();

         SetEditor();
      }
   }
}
