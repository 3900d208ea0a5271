/*
 * Offers the defect id enumerations from EmergencyEnumerationListProvider as a single-select list.
 * The Emergencys data supplies only NumberOfSourceItems.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class DefectEditor : SingleItemSelectListEditor
   {
      public DefectEditor( TextBlock theTarget )
      {
         Title = "Körperteil - Defekt";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // The null check limits the count to KoerperTeil elements that carry a Defect attribute.
         // For example, four body parts of which one has a Defect give NumberOfSourceItems 1.
         var all_items = from aBodyPart in MedicalRecordProvider.Instance.Emergencys.Descendants( "KoerperTeil" )
                         where aBodyPart.Attribute( "Defect" ) != null
                         select aBodyPart.Attribute( "Defect" );
         NumberOfSourceItems = all_items.Count();

         var unique_enumerations = from aDefectId in EmergencyEnumerationListProvider.Instance.GetDefectIdEnumerations()
                                   select aDefectId;
         NumberOfSourceEnumerations = unique_enumerations.Count();

         Source = unique_enumerations.ToArray();

         SetEditor();
      }
   }
}
