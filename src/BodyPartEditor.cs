/*
 * Offers body-part titles from EmergencyEnumerationListProvider as a single-select list.
 * NumberOfSourceItems records how many KoerperTeil elements the Emergencys data holds. The record
 * data feeds only that count, and Source comes wholly from the provider.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class BodyPartEditor : SingleItemSelectListEditor
   {
      public BodyPartEditor( TextBlock theTarget )
      {
         Title = "Körperteil - Körperteil";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aBodyPart in MedicalRecordProvider.Instance.Emergencys.Descendants( "KoerperTeil" )
                         select aBodyPart.Attribute( "Code" );
         NumberOfSourceItems = all_items.Count();

         var unique_enumerations = from aBodyPartId in EmergencyEnumerationListProvider.Instance.GetBodyPartTitleEnumerations()
                                   select aBodyPartId;
         NumberOfSourceEnumerations = unique_enumerations.Count();

         // No sorting is applied here, so Source keeps the order in which the provider returns the
         // titles.
         Source = unique_enumerations.ToArray();

         SetEditor();
      }
   }
}
