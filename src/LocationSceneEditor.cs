/*
 * Collects the text of every Aussage element under SituationVorOrt inside any Notfallort in
 * Studys, removes duplicates with ElementValueEqualityComparer, sorts it and sets it as Source for
 * the multi-line text editor base.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class LocationSceneEditor : MultiLineTextEditor
   {
      public LocationSceneEditor( TextBlock theTarget )
      {
         Title = "Notfallort - Situation vor Ort";

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // Descendants finds Notfallort at any depth, but the two Elements steps need
         // SituationVorOrt and Aussage to be direct children.
         var all_items = from aStatement in MedicalRecordProvider.Instance.Studys.Descendants( "Notfallort" ).Elements( "SituationVorOrt" ).Elements( "Aussage" )
                         select aStatement;
         NumberOfSourceItems = all_items.Count();

         var unique_items = from aStatement in all_items.Distinct( new ElementValueEqualityComparer() )
                            orderby aStatement.Value
                            select aStatement;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from aStatement in unique_items
                    select aStatement.Value ).ToArray();

         SetEditor();
      }
   }
}
