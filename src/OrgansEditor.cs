/*
 * Shows the organ title enumerations from EmergencyEnumerationListProvider as a multi-select list
 * and records how many Organ elements occur under Emergencys.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class OrgansEditor : MultiItemSelectListEditor
   {
      public OrgansEditor( TextBlock theTarget )
      {
         Title = "Körperteil - Organe";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // Projecting to the Code attribute does not change the count, because an Organ without a
         // Code still counts once.
         NumberOfSourceItems = ( from anOrgan in MedicalRecordProvider.Instance.Emergencys.Descendants( "Organ" )
                                 select anOrgan.Attribute( "Code" ) ).Count();

         var unique_enumerations = from anOrganId in EmergencyEnumerationListProvider.Instance.GetOrganTitleEnumerations()
                                   select anOrganId;
         NumberOfSourceEnumerations = unique_enumerations.Count();

         // No sorting is applied, so Source keeps the provider's order.
         Source = unique_enumerations.ToArray();

         SetEditor();
      }
   }
}
