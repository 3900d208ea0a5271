/*
 * Presents field titles as a single-select list. GetFieldTitle turns each field id from
 * EmergencyEnumerationListProvider into its title, and the titles are sorted. NumberOfSourceItems
 * counts the Fachgebiet elements under Emergencys.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class FieldEditor : SingleItemSelectListEditor
   {
      public FieldEditor( TextBlock theTarget )
      {
         Title = "Kenndaten - Fachgebiet";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         var all_items = from aField in MedicalRecordProvider.Instance.Emergencys.Descendants( "Fachgebiet" )
                         select aField.Attribute( "Code" );
         NumberOfSourceItems = all_items.Count();

         var all_enumerations = from aFieldId in EmergencyEnumerationListProvider.Instance.GetFieldIdEnumerations()
                                select EmergencyEnumerationListProvider.Instance.GetFieldTitle( aFieldId );

         // No Distinct is applied, so if two ids share a title, both copies stay. Because the
         // query is deferred, Count and ToArray each call GetFieldTitle again for every id.
         var unique_enumerations = from aFieldTitle in all_enumerations
                                   orderby aFieldTitle
                                   select aFieldTitle;
         NumberOfSourceEnumerations = unique_enumerations.Count();

         Source = unique_enumerations.ToArray();

         SetEditor();
      }
   }
}
