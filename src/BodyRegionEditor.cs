/*
 * Shows the body-region id enumerations from EmergencyEnumerationListProvider as a single-select
 * list and counts the KoerperRegion elements under Emergencys into NumberOfSourceItems. Source
 * depends only on the provider, never on the record data.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class BodyRegionEditor : SingleItemSelectListEditor
   {
      public BodyRegionEditor( TextBlock theTarget )
      {
         Title = "Kenndaten - Körperregion";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // A region that lacks a Code attribute still counts, because the projected null is still
         // an item.
         var all_items = from aBodyRegion in MedicalRecordProvider.Instance.Emergencys.Descendants( "KoerperRegion" )
                         select aBodyRegion.Attribute( "Code" );
         NumberOfSourceItems = all_items.Count();

         var unique_enumerations = from aBodyRegionId in EmergencyEnumerationListProvider.Instance.GetBodyRegionIdEnumerations()
                                   select aBodyRegionId;
         NumberOfSourceEnumerations = unique_enumerations.Count();

         Source = unique_enumerations.ToArray();

         SetEditor();
      }
   }
}
