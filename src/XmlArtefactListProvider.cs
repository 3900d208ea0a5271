/*
 * Produces lists of small XmlArtefact descriptor elements that point at entries in the
 * application's XML data. CategoryTitleItems supplies the fixed set of categories, each a Name key
 * with a display title, and each Name equals the suffix of one Get...TitleItems method here. Each
 * such method loads fixed relative paths under Data, and for Emergencys and Studys also scans the
 * Archive folder tree. It then reads one title per entry and hands category tag, file path, title
 * and an XPath query to GetTitleItem. Nothing is cached: every call rereads the files, and a
 * missing file, folder, attribute or Name child throws out of the whole method.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace TorneNex.SymeLix
{
   internal class XmlArtefactListProvider
   {
      /// <summary>
      /// Rebuilds the list of eleven Category elements on every get, so callers may change the
      /// returned list freely; the list order follows the order of the Add calls below.
      /// </summary>
      public static IList<XElement> CategoryTitleItems
      {
         get
         {
            var CategoryTitleItems = new List<XElement>();

            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "Emergencys"),
                                     new XElement("DisplayTitle", "Notfallarten")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "Locations"),
                                     new XElement("DisplayTitle", "Notfallorte")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "Positions"),
                                     new XElement("DisplayTitle", "Lagerungen")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "Studys"),
                                     new XElement("DisplayTitle", "Fallbeispiele")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SanExercise"),
                                     new XElement("DisplayTitle", "Sanitätsprüfung")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementFractures"),
                                     new XElement("DisplayTitle", "Frakturen")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementGlossary"),
                                     new XElement("DisplayTitle", "Glossar")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementInfections"),
                                     new XElement("DisplayTitle", "Infektionen")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementNotes"),
                                     new XElement("DisplayTitle", "Anmerkungen")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementParasite"),
                                     new XElement("DisplayTitle", "Parasiten")));
            CategoryTitleItems.Add(new XElement("Category",
                                     new XElement("Name", "SupplementPoisoning"),
                                     new XElement("DisplayTitle", "Vergiftungen")));

            return CategoryTitleItems;
         }
      }

      /// <summary>
      /// Collects entries from the main Notfallarten.xml first and then from archived single-entry
      /// files, so main-file items precede archive items; the archive part keeps whatever order
      /// Directory.GetFiles returns.
      /// </summary>
      public static IList<XElement> GetEmergencysTitleItems()
      {
         var _TitleItems = new List<XElement>();

         // MedicalCases

         var _EmergencysFile = XElement.Load(@"Data\MedicalCases\Notfallarten.xml");
         // ToList collects all titles before any item is built. Attribute("Titel").Value throws
         // NullReferenceException for an entry lacking that attribute, which aborts the whole
         // list. Two entries sharing a title yield two items with the same query, and that query
         // selects both entries.
         foreach(string _Title in _EmergencysFile.Descendants("Notfallart").Select(aEmergency => aEmergency.Attribute("Titel").Value).ToList())
         {
            // The query finds the entry again by its title, e.g. a title A gives
            // //Notfallart[@Titel = 'A'].
            _TitleItems.Add(GetTitleItem("Emergencys", @"Data\MedicalCases\Notfallarten.xml", _Title, $"//Notfallart[@Titel = '{_Title}']"));
         }

         // Archives

         foreach (string _FilePath in Directory.GetFiles("Archive", "Notfallart--*.xml", SearchOption.AllDirectories))
         {            
            // Each file matched recursively by Notfallart--*.xml under Archive is read as one
            // entry whose root element itself carries Titel; Directory.GetFiles throws if the
            // Archive folder does not exist.
            var _Title = XElement.Load(_FilePath).Attribute("Titel").Value;
            // The query "/" addresses the document root, since the whole archive file is the
            // entry; the path is the one GetFiles returned, which starts with the relative Archive
            // folder.
            _TitleItems.Add(GetTitleItem("Emergencys", _FilePath, _Title, "/"));
         }

         return _TitleItems;
      }

      /// <summary>
      /// Same pattern as the main-file half of GetEmergencysTitleItems, for Notfallort entries,
      /// with no archive scan.
      /// </summary>
      public static IList<XElement> GetLocationsTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _LocationsFile = XElement.Load(@"Data\MedicalCases\Notfallorte.xml");
         foreach (string _Title in _LocationsFile.Descendants("Notfallort").Select(aLocation => aLocation.Attribute("Titel").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("Locations", @"Data\MedicalCases\Notfallorte.xml", _Title, $"//Notfallort[@Titel = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetPositionsTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _PositionsFile = XElement.Load(@"Data\Positions\Positions.xml");
         // Positions.xml uses the attribute name Title, unlike the Titel attribute read from the
         // MedicalCases files; the query must name the same attribute as the read.
         foreach (string _Title in _PositionsFile.Descendants("Position").Select(aPosition => aPosition.Attribute("Title").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementGlossary", @"Data\Positions\Positions.xml", _Title, $"//Position[@Title = '{_Title}']"));
         }

         return _TitleItems;
      }

      /// <summary>
      /// Mirrors GetEmergencysTitleItems for Fallbeispiel entries: main file first, then Archive
      /// files matching Fallbeispiel--*.xml, each queried with "/".
      /// </summary>
      public static IList<XElement> GetStudysTitleItems()
      {
         var _TitleItems = new List<XElement>();
         
         var _StudysFile = XElement.Load(@"Data\MedicalCases\Fallbeispiele.xml");
         foreach (string _Title in _StudysFile.Descendants("Fallbeispiel").Select(aStudy => aStudy.Attribute("Titel").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("Studys", @"Data\MedicalCases\Fallbeispiele.xml", _Title, $"//Fallbeispiel[@Titel = '{_Title}']"));
         }

         foreach (string _FilePath in Directory.GetFiles("Archive", "Fallbeispiel--*.xml", SearchOption.AllDirectories))
         {
            var _Title = XElement.Load(_FilePath).Attribute("Titel").Value;
            _TitleItems.Add(GetTitleItem("Studys", _FilePath, _Title, "/"));
         }

         return _TitleItems;
      }

      /// <summary>
      /// Concatenates the entries of four fixed test item files in the order loaded here; if any
      /// one is missing or malformed, the method throws and returns none of the items.
      /// </summary>
      public static IList<XElement> GetSanExerciseTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _TestItemsFile = XElement.Load(@"Data\SanTraining\Examination\TestItems--Grundausbildung.xml");
         // Test items are read by their Id attribute, so the Id value serves as the title and the
         // query selects by @Id.
         foreach (string _Title in _TestItemsFile.Descendants("TestItem").Select(aTestItem => aTestItem.Attribute("Id").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("TestItems", @"Data\SanTraining\Examination\TestItems--Grundausbildung.xml", _Title, $"//TestItem[@Id = '{_Title}']"));
         }

         _TestItemsFile = XElement.Load(@"Data\SanTraining\Examination\TestItems--Frühdefibrillation im Sanitätsdienst.xml");
         foreach (string _Title in _TestItemsFile.Descendants("TestItem").Select(aTestItem => aTestItem.Attribute("Id").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("TestItems", @"Data\SanTraining\Examination\TestItems--Frühdefibrillation im Sanitätsdienst.xml", _Title, $"//TestItem[@Id = '{_Title}']"));
         }

         _TestItemsFile = XElement.Load(@"Data\SanTraining\Examination\TestItems--Fachausbildung.xml");
         foreach (string _Title in _TestItemsFile.Descendants("TestItem").Select(aTestItem => aTestItem.Attribute("Id").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("TestItems", @"Data\SanTraining\Examination\TestItems--Fachausbildung.xml", _Title, $"//TestItem[@Id = '{_Title}']"));
         }

         _TestItemsFile = XElement.Load(@"Data\SanTraining\Examination\TestItems--LeistungsabzeichenStufeBronze.xml");
         foreach (string _Title in _TestItemsFile.Descendants("TestItem").Select(aTestItem => aTestItem.Attribute("Id").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("TestItems", @"Data\SanTraining\Examination\TestItems--LeistungsabzeichenStufeBronze.xml", _Title, $"//TestItem[@Id = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementFracturesTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _FracturesFile = XElement.Load(@"Data\Supplements\Fractures.xml");
         foreach (string _Title in _FracturesFile.Descendants("Fracture").Select(aFracture => aFracture.Attribute("Title").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementFractures", @"Data\Supplements\Fractures.xml", _Title, $"//Fracture[@Title = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementGlossaryTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _GlossaryFile = XElement.Load(@"Data\Supplements\Glossary.xml");
         foreach (string _Title in _GlossaryFile.Descendants("Entry").Select(aEntry => aEntry.Attribute("Title").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementGlossary", @"Data\Supplements\Glossary.xml", _Title, $"//Entry[@Title = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementInfectionsTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _InfectionsFile = XElement.Load(@"Data\Supplements\Infections.xml");
         // Infection entries carry their title in a child Name element rather than an attribute,
         // so the query uses the child-element predicate [Name = '...'] without @; an entry
         // without Name throws NullReferenceException.
         foreach (string _Title in _InfectionsFile.Descendants("Infection").Select(aInfection => aInfection.Element("Name").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementGlossary", @"Data\Supplements\Infections.xml", _Title, $"//Infection[Name = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementNotesTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _TitlesFile = XElement.Load(@"Data\Supplements\Notes.xml");
         foreach (string _Title in _TitlesFile.Descendants("Note").Select(aNote => aNote.Attribute("Title").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementNotes", @"Data\Supplements\Notes.xml", _Title, $"//Note[@Title = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementParasiteTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _ParasiteFile = XElement.Load(@"Data\Supplements\Parasite.xml");
         // Same child-Name keying as the infections, for Parasite elements.
         foreach (string _Title in _ParasiteFile.Descendants("Parasite").Select(aParasite => aParasite.Element("Name").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementParasite", @"Data\Supplements\Parasite.xml", _Title, $"//Parasite[Name = '{_Title}']"));
         }

         return _TitleItems;
      }

      public static IList<XElement> GetSupplementPoisoningTitleItems()
      {
         var _TitleItems = new List<XElement>();

         var _PoisoningFile = XElement.Load(@"Data\Supplements\Poisoning.xml");
         // Poisoning entries are Intoxication elements, keyed by their child Name text in the same
         // way.
         foreach (string _Title in _PoisoningFile.Descendants("Intoxication").Select(aIntoxication => aIntoxication.Element("Name").Value).ToList())
         {
            _TitleItems.Add(GetTitleItem("SupplementPoisoning", @"Data\Supplements\Poisoning.xml", _Title, $"//Intoxication[Name = '{_Title}']"));
         }

         return _TitleItems;
      }

      /// <summary>
      /// Wraps the four inputs into one descriptor. For example, ("Studys", "Archive\x.xml", "T",
      /// "/") gives an XmlArtefact with Category Studys, Path Archive\x.xml, Title T, Foreground
      /// Black and QueryString /, in that child order. Foreground is always Black here.
      /// </summary>
      private static XElement GetTitleItem(string theCategory, string theFilePath, string theTitle, string theQueryString)
      {
         var _TitleItem = new XElement("XmlArtefact");
         _TitleItem.Add(new XElement("Category", theCategory));
         _TitleItem.Add(new XElement("Path", theFilePath));
         _TitleItem.Add(new XElement("Title", theTitle));
         _TitleItem.Add(new XElement("Foreground", "Black"));
         _TitleItem.Add(new XElement("QueryString", theQueryString));
         return _TitleItem;
      }
   }
}
