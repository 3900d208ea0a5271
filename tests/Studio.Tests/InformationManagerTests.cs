/*
 * Checks the information manager's data paths. Every list, table and view title is transformed
 * through its list stylesheet into XAML. Every listed item id opens a document whose HeadLine1
 * title is known. Every XML artefact category lists items whose query finds exactly one entry.
 * Moving a treatment title to the general ones is written to GeneralTreatments.xml and read again.
 * That test restores the file afterwards, and the constructor first loads the catalogues and
 * creates the image folders the reports read.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// In xUnit, classes in the same collection share the fixture and do not run in parallel. These
    /// tests write files and reload shared singletons, so that matters.
    /// </summary>
    [Collection("Suite")]
    public class InformationManagerTests
    {
        /// <summary>
        /// The generated XAML uses the WPF presentation namespace, so Paragraph, Span and Canvas
        /// must be searched with it.
        /// </summary>
        private static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public InformationManagerTests(SuiteFixture theSuite)
        {
            // The window loads the catalogues at start; the documents images report reads the image
            // folders of the user's images (Sf-Images).
            MedicalRecordProvider.Instance.LoadData();
            // Creates one Images folder under Sf-Images\Data for each data area. An existing
            // folder is left as it is.
            foreach (string aFolder in new[] { "Documents", "Procedures", "San24", "SanTraining", "Studys", "Supplements" })
                Directory.CreateDirectory(Path.Combine(theSuite.SuiteDirectoryPath, "Sf-Images", "Data", aFolder, "Images"));
        }

        [Fact]
        public void EveryTitleShowsItsDataThroughItsListStylesheet()
        {
            InformationProvider aProvider = InformationProvider.Instance;
            var aItems = aProvider.ListTitles.Select(aTitle => new { Type = "List", Title = aTitle })
                .Concat(aProvider.TableTitles.Select(aTitle => new { Type = "Table", Title = aTitle }))
                .Concat(aProvider.ViewTitles.Select(aTitle => new { Type = "View", Title = aTitle }));
            // GuidanceSystemStripsProvider builds on WPF's XmlDataProvider: followed by reading.
            foreach (var aItem in aItems.Where(aItem => aItem.Title != "Praxisanleitungen"))
            {
                // Each title is looked up together with its type, List, Table or View.
                XElement aData = aProvider.GetInformationDataByTitle(aItem.Type, aItem.Title);
                // The transform's output is parsed as XML, so output that is not well-formed makes
                // the test fail here.
                XElement aDocument = XElement.Parse(DocumentTransformer.GetXmlDataXamlStringWriter(aData, aProvider.GetListXsltFileInfoByTitle(aItem.Type, aItem.Title).FullName).ToString());
                // More than one paragraph shows that the data reached the document. The title is
                // the assert message, so it names the failing item.
                Assert.True(aDocument.Descendants(Wpf + "Paragraph").Count() > 1, aItem.Title);
            }

            Assert.Contains("Titelkonformität der Dokumente", aProvider.ViewTitles);
            Assert.DoesNotContain("Titelkonformität der Dokumente", aProvider.ViewManagerTitles);
            // Looking up the item "Eigenschutz" in the "Kommentare" list by id must throw
            // GarbeLor.
            Assert.Throws<GarbeLor>(() => aProvider.GetInformationItemDataById("List", "Kommentare", "Eigenschutz"));
        }

        // Supplement-Fractures draws the Garralio-man (GarralioManProvider, WPF): followed by reading.
        [Theory]
        [InlineData("Bibliography", "Lehrbuch für den Sanitätsdienst", "Lehrbuch für den Sanitätsdienst")]
        [InlineData("Illustrations", "Stabile Seitenlage", "Stabile Seitenlage")]
        [InlineData("Organization-Trainers", "Berger-Anna", "Berger-Anna")]
        [InlineData("Positions", "Oberkörper hoch lagern", "Oberkörper hoch lagern")]
        [InlineData("SanTrainingPlan-Sanitaetsdienst", "Erste Hilfe", "Ausbildungsplan Sanitätsdienst")]
        [InlineData("Supplement-Abbreviations", "RTW", "Abkürzung: RTW")]
        [InlineData("Supplement-Glossary", "Fraktur", "Glossar: Fraktur")]
        [InlineData("Supplement-Infections", "Influenza", "Infektion: Influenza")]
        [InlineData("Supplement-Notes", "Frakturzeichen", "Anmerkung: Frakturzeichen")]
        [InlineData("Supplement-Parasite", "Zecke", "Parasit: Zecke")]
        [InlineData("Supplement-Poisoning", "Alkohol", "Vergiftung: Alkohol")]
        public void EveryItemIdOpensTheItemDocument(string theId, string theItemTitle, string theDocumentTitle)
        {
            // The id joins the list id and the item title. For example, "Supplement-Glossary" and
            // "Fraktur" give "Information.List.Supplement-Glossary::Fraktur".
            XElement aDocument = DocumentServer.GetDocument(string.Format("Information.List.{0}::{1}", theId, theItemTitle));

            // The title as ValleVanDocument and ArtefactUidManagerDictionary read it: the Span of the HeadLine1 paragraph.
            Assert.Equal(theDocumentTitle, aDocument.Descendants(Wpf + "Paragraph").First(aParagraph => ((string)aParagraph.Attribute("Style") ?? "").Contains("HeadLine1")).Element(Wpf + "Span").Value);
            // Only the Positions documents must contain a Canvas.
            Assert.Equal(theId == "Positions", aDocument.Descendants(Wpf + "Canvas").Any());
        }

        [Fact]
        public void EveryXmlArtefactCategoryListsTitleItemsThatFindTheirEntry()
        {
            foreach (XElement aCategory in XmlArtefactListProvider.CategoryTitleItems)
            {
                string aName = aCategory.Element("Name").Value;
                // Each category's Name selects a public static method "Get" + Name + "TitleItems"
                // by reflection. For example, "Studys" gives GetStudysTitleItems, which is invoked
                // with no target and no arguments.
                var aItems = (IList<XElement>)typeof(XmlArtefactListProvider).GetMethod("Get" + aName + "TitleItems").Invoke(null, null);
                Assert.NotEmpty(aItems);
                foreach (XElement aItem in aItems)
                {
                    // The query "/" marks a whole file, which is skipped here. Every other query
                    // must select exactly one element of the file at Path.
                    if (aItem.Element("QueryString").Value != "/")
                        Assert.Single(XElement.Load(aItem.Element("Path").Value).XPathSelectElements(aItem.Element("QueryString").Value));
                }
            }

            // The archive files are whole entries, opened by their path.
            Assert.Contains(XmlArtefactListProvider.GetStudysTitleItems(), aItem => aItem.Element("Title").Value == "Verbrühung in der Küche" && aItem.Element("QueryString").Value == "/");
            Assert.Contains(XmlArtefactListProvider.GetEmergencysTitleItems(), aItem => aItem.Element("Title").Value == "Verbrühung" && aItem.Element("QueryString").Value == "/");
        }

        [Fact]
        public void ATreatmentTitleMovedToTheGeneralOnesIsSavedAndReadAgainThere()
        {
            // The file's text is read first so the finally block can write it back unchanged.
            string aFilePath = Path.Combine(PathProvider.Instance.ApplicationRootDirectoryPath, "Data", "InformationManager", "GeneralTreatments.xml");
            string aContent = File.ReadAllText(aFilePath);
            try
            {
                MedicalAssistanceProvider aProvider = new MedicalAssistanceProvider();
                // Takes the title of the first special treatment, before the save changes the
                // lists.
                string aTitle = aProvider.SpecialTreatments.First().Element("Title").Value;
                // Saves the general titles together with that one special title.
                aProvider.SaveGeneralTreatmentTitles(aProvider.GeneralTreatments.Concat(aProvider.SpecialTreatments.Take(1)).ToList());

                // Read again as the processing reads it: a new provider over the cases and the saved file.
                MedicalAssistanceProvider aReadAgain = new MedicalAssistanceProvider();
                // A new provider reads the saved file. The moved title must now count as general
                // and no longer appear among the special treatments.
                Assert.True(aReadAgain.IsGeneralTreatmentTitle(aTitle));
                Assert.DoesNotContain(aReadAgain.SpecialTreatments, aItem => aItem.Element("Title").Value == aTitle);
            }
            finally
            {
                // Restores the original text even when an assert fails, so later runs start from
                // the shipped list.
                File.WriteAllText(aFilePath, aContent);
            }
        }
    }
}
