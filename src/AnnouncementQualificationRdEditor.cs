/*
 * Collects the text of every Lage element under Studys whose Qualifikation attribute is RD,
 * removes duplicates with ElementValueEqualityComparer, sorts it and passes it as Source to the
 * single-line text editor base before SetEditor runs. The constructor sets Title from the
 * qualification title for RD before it calls InitializeEditor.
 */
namespace TorneNex.SymeLix
{
   using System;
   using System.Linq;
   using System.Xml.Linq;
   using System.Windows.Controls;

   internal class AnnouncementQualificationRdEditor : SingleLineTextEditor
   {
      public AnnouncementQualificationRdEditor( TextBlock theTarget )
      {
         Title = String.Format( "Meldung - {0}", QualificationProvider.Instance.GetQualificationTitle( "RD" ) );

         InitializeEditor( theTarget );
      }

      public override void StartEditor()
      {
         // The filter reads the attribute's Value directly, so every Lage element needs a
         // Qualifikation attribute.
         var all_items = from anAnnouncement in MedicalRecordProvider.Instance.Studys.Descendants( "Lage" )
                         where anAnnouncement.Attribute( "Qualifikation" ).Value == "RD"
                         select anAnnouncement;
         NumberOfSourceItems = all_items.Count();

         var unique_items = from anAnnouncement in all_items.Distinct( new ElementValueEqualityComparer() )
                            orderby anAnnouncement.Value
                            select anAnnouncement;
         NumberOfSourceEnumerations = unique_items.Count();

         Source = ( from anAnnouncement in unique_items
                    select anAnnouncement.Value ).ToArray();

         SetEditor();
      }
   }
}
