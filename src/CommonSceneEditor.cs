/*
 * Feeds the single-line text editor with the sorted text of SituationVorOrt elements taken from
 * Studys, with duplicates removed by ElementValueEqualityComparer.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class CommonSceneEditor : SingleLineTextEditor
   {
      public CommonSceneEditor( TextBlock theTarget )
      {
         Title = "Notfallort - Situation vor Ort (allgemein)";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // Elements is used rather than Descendants, so only SituationVorOrt elements one level
         // below Studys are read, not deeper ones such as those under Notfallort. Value joins all
         // nested text, so an element with several Aussage children yields one combined string.
         var all_items = from anEmergencyLocation in MedicalRecordProvider.Instance.Studys.Elements( "SituationVorOrt" )
                         select anEmergencyLocation;
         NumberOfSourceItems = all_items.Count();

         var unique_items = from aScene in all_items.Distinct( new ElementValueEqualityComparer() )
                            orderby aScene.Value
                            select aScene;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aScene in unique_items
                    select aScene.Value ).ToArray();

         SetEditor();
      }
   }
}
