/*
 * Drives DocumentServer.GetDocument with the uniform document identifiers of the shipped documents
 * tree and checks the WPF documents it returns: the title taken from the HeadLine1 paragraph, the
 * links taken from the Span Tags, and the text. Other tests write small XHTML files into the suite
 * directory and read them through XhtmlDocumentProvider or DocumentServer, to check procedure
 * sequences and link rewriting. The last test checks that malformed identifiers throw GarbeLor.
 * The constructor loads the record catalogues before any document is read.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// Browse the documents: the documents of every kind DocumentServer serves, reached through
    /// the shipped documents tree.
    /// </summary>
    [Collection("Suite")]
    public class DocumentsTests
    {
        private readonly SuiteFixture mySuite;

        /// <summary>
        /// Documents from DocumentServer are WPF elements in this namespace, and every element
        /// lookup below uses it.
        /// </summary>
        private static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// xUnit makes a new instance of the class for every test, so LoadData runs before each
        /// test.
        /// </summary>
        public DocumentsTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
            // As the window's start does: the generated topics of the tree read the catalogues.
            MedicalRecordProvider.Instance.LoadData();
        }

        /// <summary>
        /// The title is the text of the first Paragraph whose Style contains "HeadLine1", such as
        /// "{StaticResource HeadLine1}". A paragraph without a Style counts as empty, and First
        /// throws if no paragraph matches.
        /// </summary>
        private static string GetTitle(XElement theDocument)
        {
            return theDocument.Descendants(Wpf + "Paragraph").First(aParagraph => ((string)aParagraph.Attribute("Style") ?? "").Contains("HeadLine1")).Value;
        }

        /// <summary>
        /// The Tag values of all Spans, in document order, with duplicates kept, so a target that
        /// is linked twice is listed twice.
        /// </summary>
        private static string[] GetLinks(XElement theDocument)
        {
            return theDocument.Descendants(Wpf + "Span").Attributes("Tag").Select(aTag => aTag.Value).ToArray();
        }

        private static string GetUniformDocumentIdentifier(string theSectionTitle, string theTopicTitle)
        {
            // The titles are put into the quoted XPath as they are, so neither title may contain
            // an apostrophe. If no Topic matches, the cast gives null and GetAttribute throws a
            // NullReferenceException.
            return ((XmlElement)DocumentsTreeProvider.ScreenTree.SelectSingleNode(string.Format("Documents/Chapter/Section[@DisplayTitle='{0}']/Topic[@DisplayTitle='{1}']", theSectionTitle, theTopicTitle))).GetAttribute("UniformDocumentIdentifier");
        }

        [Fact]
        public void TheShippedTreeHoldsTheTopicsOfEachTransformer()
        {
            // One topic for each kind of identifier the tree uses: file paths, position
            // procedures, training index and pages, lists, skills, an XML tree, an XML/XSLT pair,
            // stress factors, study data pages, locations and news cuttings.
            Assert.Equal(@"XhtmlFilePath::Data\Documents\Text\Start.xhtml", GetUniformDocumentIdentifier("Studio", "Startseite"));
            Assert.Equal(@"XhtmlFilePath::Data\Procedures\Text\Hlw.xhtml", GetUniformDocumentIdentifier("Erste Hilfe", "Praxisanleitung: Herz-Lungen-Wiederbelebung"));
            // The three topics of the Erste Hilfe section, in this order.
            Assert.Equal("Praxisanleitung: Stabile Seitenlage,Praxisanleitung: Herz-Lungen-Wiederbelebung,Praxisanleitung: Vitalfunktionen überwachen", string.Join(",", DocumentsTreeProvider.ScreenTree.SelectNodes("//Section[@DisplayTitle='Erste Hilfe']/Topic/@DisplayTitle").Cast<XmlNode>().Select(aTitle => aTitle.Value)));
            Assert.Equal("NotApplicable", ((XmlElement)DocumentsTreeProvider.ScreenTree.SelectSingleNode("//Topic[@DisplayTitle='Praxisanleitung: Herz-Lungen-Wiederbelebung']")).GetAttribute("IllustrationStatus"));
            // A position procedure is identified by "XhtmlFilePath::Procedure::<title>" and not by
            // a file path.
            Assert.Equal("XhtmlFilePath::Procedure::Oberkörper hoch lagern", GetUniformDocumentIdentifier("Lagerungen", "Oberkörper hoch lagern"));
            Assert.Equal(@"XhtmlFilePath::Data\Equipment\Text\Sanitaetsrucksack.xhtml", GetUniformDocumentIdentifier("Ausrüstung", "Sanitätsrucksack"));
            Assert.Equal("SanTrainingIndex::Presentations.SectionTopics", GetUniformDocumentIdentifier("Übersichten", "Presentations.SectionTopics"));
            Assert.Equal("SanTrainingPage::BasicTraining.01", GetUniformDocumentIdentifier("Grundausbildung", "Sanitätsgrundausbildung"));
            Assert.Equal("SanTrainingPage::TopicsBasicTraining.EH 1", GetUniformDocumentIdentifier("Module", "EH 1 (Seminar)"));
            Assert.Equal("SanTrainingPage::Presentations.0100", GetUniformDocumentIdentifier("Präsentationen", "Erste Hilfe"));
            Assert.Equal("Information.List.Bibliography::Leitlinien Reanimation", GetUniformDocumentIdentifier("Literatur", "Leitlinien Reanimation"));
            Assert.Equal("ExaminationSkill::Sanitätsdienstliche Grundlagen", GetUniformDocumentIdentifier("Fragebögen der Fähigkeiten", "Sanitätsdienstliche Grundlagen"));
            Assert.Equal("Information.List.Illustrations::Stabile Seitenlage", GetUniformDocumentIdentifier("Abbildungen", "Stabile Seitenlage"));
            Assert.Equal(@"XmlTree::Data\Documents\DocumentsTree.xml", GetUniformDocumentIdentifier("Datendateien", "Dokumentenbaum"));
            Assert.Equal("Information.List.Supplement-Glossary::Fraktur", GetUniformDocumentIdentifier("Glossar", "Fraktur"));
            // Three parts separated by "|": the data name "StressFactors", an XSLT file path, and
            // "uniform-document-identifier".
            Assert.Equal(@"XmlXsltPair::StressFactors|Data\Xslt\StressFactorList-Xaml.xslt|uniform-document-identifier", GetUniformDocumentIdentifier("Belastungsfaktoren", "Übersicht"));
            Assert.Equal("StressFactor::Regen", GetUniformDocumentIdentifier("Belastungsfaktoren", "Regen"));
            Assert.Equal("StudyDataPage::Sturz vom Fahrrad", GetUniformDocumentIdentifier("Datenblätter", "Sturz vom Fahrrad"));
            Assert.Equal("Location::Radweg", GetUniformDocumentIdentifier("Notfallorte", "Radweg"));
            Assert.Equal(@"XhtmlFilePath::Data\NewsCuttings\Text\Zeitung--Fahrradunfall.xhtml", GetUniformDocumentIdentifier("Zeitungsausschnitte", "Radfahrer stürzt am Stadtpark"));
            // The screen tree keeps no TopicGenerator element, while topics such as
            // StressFactor::Regen and Location::Radweg appear as Topic elements.
            Assert.Empty(DocumentsTreeProvider.ScreenTree.SelectNodes("//TopicGenerator").Cast<XmlNode>());
        }

        [Fact]
        public void XhtmlDocumentsAreUpgradedWithBibliographyLinksAndCopyright()
        {
            // The document is read inside the scope that LinkWindowsNames returns for this file,
            // and that scope is disposed when the using block ends.
            using (mySuite.LinkWindowsNames(@"Data\Procedures\Text\Hlw.xhtml"))
            {
                XElement aDocument = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Erste Hilfe", "Praxisanleitung: Herz-Lungen-Wiederbelebung"));

                Assert.Equal("Herz-Lungen-Wiederbelebung", GetTitle(aDocument));
                // Six links in order. The external link keeps its "/ExternalLink/" form, which
                // StudioWindow strips before it navigates, and the bibliography identifier appears
                // twice, with GetLinks keeping both.
                Assert.Equal(new[]
                {
                    @"XhtmlFilePath::Data\Procedures\Text\StabileSeitenlage.xhtml",
                    "Information.List.Supplement-Glossary::Fraktur",
                    "StudyDataPage::Sturz vom Fahrrad",
                    "/ExternalLink/https://www.example.org/reanimation",
                    "Information.List.Bibliography::Leitlinien Reanimation",
                    "Information.List.Bibliography::Leitlinien Reanimation"
                }, GetLinks(aDocument));
                // The citation is numbered in the text and in the sources; the further reading is not numbered.
                string aText = string.Join(" ", aDocument.Value.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
                // aText joins the words with single spaces, so these checks do not depend on line
                // breaks or indentation.
                Assert.Contains("pro Minute. [1]", aText);
                Assert.Contains("Quellen[1] Arbeitskreis Reanimation: Leitlinien Reanimation: 1. Aufl.Ulm: 2021 (Basismaßnahmen, Seite 12)", aText);
                Assert.Contains("Weiterführende Literatur", aText);
            }

            using (mySuite.LinkWindowsNames(@"Data\Procedures\Text\OberkoerperHochLagern.xhtml"))
            {
                // A position procedure (Procedure::<title>) gets the drawing of its position.
                XElement aPosition = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Lagerungen", "Oberkörper hoch lagern"));
                Assert.Equal("Oberkörper hoch lagern", GetTitle(aPosition));
                // The drawing of the position is exactly one Canvas inside a BlockUIContainer.
                Assert.Single(aPosition.Descendants(Wpf + "BlockUIContainer").Elements(Wpf + "Canvas"));
            }

            using (mySuite.LinkWindowsNames(@"Data\NewsCuttings\Text\Zeitung--Fahrradunfall.xhtml"))
            {
                // A news cutting gets the publisher's copyright notice, in red.
                XElement aNewsCutting = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Zeitungsausschnitte", "Radfahrer stürzt am Stadtpark"));
                Assert.Equal("Radfahrer stürzt am Stadtpark", GetTitle(aNewsCutting));
                // Single also requires that exactly one Span has a red Foreground.
                Assert.StartsWith("Alle Teile der verwendeten Medienberichte", aNewsCutting.Descendants(Wpf + "Span").Single(aSpan => (string)aSpan.Attribute("Foreground") == "Red").Value);
            }
        }

        [Fact]
        public void AMissingXhtmlDocumentGivesTheNotFoundPage()
        {
            // A missing file does not throw. The result is the not-found page, whose text holds
            // the full path: the application directory joined with the relative path.
            XElement aDocument = DocumentServer.GetDocument(@"XhtmlFilePath::Data\Documents\Text\Fehlt.xhtml");

            Assert.Equal("Dokument nicht gefunden", GetTitle(aDocument));
            Assert.Contains(Path.Combine(mySuite.ApplicationDirectoryPath, @"Data\Documents\Text\Fehlt.xhtml"), aDocument.Value);
        }

        [Fact]
        public void ProcedureSequencesBecomeAListAndAStepByStepTable()
        {
            // The first step has a photo (alt "Foto, SymeLix") whose src leads to the Sf-Images
            // folder; the second step has an image whose src and alt are both "xx".
            string aFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "Sequence.xhtml");
            File.WriteAllText(aFilePath,
                "<html xmlns='http://www.w3.org/1999/xhtml'><head><title>Verband</title></head><body>" +
                "<table class='Sequence' title='Druckverband'>" +
                "<tr><td><p><span>Wundauflage</span></p></td><td><div><img src='..\\..\\..\\..\\..\\Sf-Images\\Data\\Procedures\\Images\\a.png' alt='Foto, SymeLix' /></div></td></tr>" +
                "<tr><td><h5><span>Ohne Bild</span></h5></td><td><div><img src='xx' alt='xx' /></div></td></tr>" +
                "</table></body></html>");

            XElement aDocument = XhtmlDocumentProvider.GetDocument(aFilePath);
            XNamespace aXhtml = XhtmlDocumentProvider.XhtmlNamespace;

            // Every step becomes a list item, whether or not it has a picture.
            Assert.Equal(new[] { "Wundauflage", "Ohne Bild" }, aDocument.Descendants(aXhtml + "li").Select(aItem => aItem.Value));
            // The heading is made from the table's title: "Arbeitstechnik in Bildern -
            // Druckverband".
            Assert.Equal("Arbeitstechnik in Bildern - Druckverband", aDocument.Descendants(aXhtml + "h2").Single().Value);
            // Only the step with a picture is in the table; its text names the picture kind and the picture.
            XElement aStep = aDocument.Descendants(aXhtml + "table").Single().Descendants(aXhtml + "p").Single();
            // The class names the picture kind, and the id names the picture path. The relative
            // part of the src up to Sf-Images is replaced by ImagesRootDirectoryPath, so
            // "..\..\..\..\..\Sf-Images\Data\Procedures\Images\a.png" becomes
            // "<root>\Data\Procedures\Images\a.png".
            Assert.Equal("WithProcedureSequencePhotography", aStep.Attribute("class").Value);
            Assert.Equal(PathProvider.Instance.ImagesRootDirectoryPath + @"\Data\Procedures\Images\a.png", aStep.Attribute("id").Value);

            // Changing the first step's alt "Foto, SymeLix" to "Skizze" makes GetDocument throw
            // GarbeLor, while the alt "xx" of the second step did not.
            File.WriteAllText(aFilePath, File.ReadAllText(aFilePath).Replace("Foto, SymeLix", "Skizze"));
            Assert.Throws<GarbeLor>(() => XhtmlDocumentProvider.GetDocument(aFilePath));
        }

        [Fact]
        public void TwoAidmanStepPicturesGoIntoTheBody()
        {
            // A TwoAidmanSequence row has two text cells, one per aidman, followed by the picture
            // cell.
            string aFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "TwoAidman.xhtml");
            File.WriteAllText(aFilePath,
                "<html xmlns='http://www.w3.org/1999/xhtml'><head><title>Tragen</title></head><body>" +
                "<table class='TwoAidmanSequence' title='Tragen'><tr><td><p><span>Anheben</span></p></td><td><p><span>Stützen</span></p></td>" +
                "<td><div><img src='..\\..\\..\\..\\..\\Sf-Images\\Data\\Procedures\\Images\\b.png' alt='Foto, SymeLix' /></div></td></tr></table></body></html>");

            XNamespace aXhtml = XhtmlDocumentProvider.XhtmlNamespace;
            XElement aBody = XhtmlDocumentProvider.GetDocument(aFilePath).Element(aXhtml + "body");

            Assert.Equal("Arbeitstechnik in Bildern - Tragen", aBody.Elements(aXhtml + "h2").Single().Value);
            // The last table of the body holds exactly one image, and that image has the photo
            // class.
            Assert.Single(aBody.Elements(aXhtml + "table").Last().Descendants(aXhtml + "img"), aImage => aImage.Attribute("class").Value == "WithProcedureSequencePhotography");
        }

        [Fact]
        public void LinksOfAPageWithoutStudyLinksAreLinks()
        {
            string aFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "Links.xhtml");
            File.WriteAllText(aFilePath,
                "<html xmlns='http://www.w3.org/1999/xhtml'><head><title>Links</title></head><body>" +
                "<h1><span>Links</span></h1><p><a href='Glossary::Fraktur'><span>Fraktur</span></a></p></body></html>");

            // An anchor's short target "Glossary::Fraktur" comes out as the Span Tag
            // "Information.List.Supplement-Glossary::Fraktur", the identifier the tree gives the
            // Fraktur glossary topic. A full file path after "XhtmlFilePath::" is also read.
            Assert.Equal(new[] { "Information.List.Supplement-Glossary::Fraktur" }, GetLinks(DocumentServer.GetDocument("XhtmlFilePath::" + aFilePath)));
        }

        [Fact]
        public void SanTrainingIndexAndPagesShowTheTrainingData()
        {
            // The basic training index links its three module pages; the presentations index links
            // one XHTML presentation file.
            XElement aIndex = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Übersichten", "BasicTraining.SectionTopics"));
            Assert.Equal("San-Training: Sanitätsgrundausbildung", GetTitle(aIndex));
            Assert.Equal(new[] { "SanTrainingPage::TopicsBasicTraining.EH 1", "SanTrainingPage::TopicsBasicTraining.EH 2", "SanTrainingPage::TopicsBasicTraining.HLW 1" }, GetLinks(aIndex));
            Assert.Equal(new[] { @"XhtmlFilePath::Data\SanTraining\Presentations\ErsteHilfe.xhtml" }, GetLinks(DocumentServer.GetDocument(GetUniformDocumentIdentifier("Übersichten", "Presentations.SectionTopics"))));

            // Value joins the texts without separators, so neighbouring entries of the plan appear
            // run together.
            Assert.Contains("HLW 1FallbeispieleHLW2", DocumentServer.GetDocument(GetUniformDocumentIdentifier("Grundausbildung", "Ablaufplan")).Value);

            using (mySuite.LinkWindowsNames(@"Data\SanTraining\Text\Grundausbildung.xhtml"))
            {
                // The references are replaced by the modules, hours, goals, program, equipment and themes.
                XElement aPage = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Grundausbildung", "Sanitätsgrundausbildung"));
                Assert.Equal("Sanitätsgrundausbildung", GetTitle(aPage));
                Assert.Equal(new[] { "SanTrainingPage::TopicsBasicTraining.EH 1", "SanTrainingPage::TopicsBasicTraining.EH 2" }, GetLinks(aPage));
                Assert.Contains("EH 2", aPage.Value);
                Assert.Contains("5 Unterrichtsstunden", aPage.Value);
                Assert.Contains("Einen Notruf absetzen.", aPage.Value);
                Assert.Contains("Vortrag (20 Minuten)", aPage.Value);
                Assert.Contains("Warnwesten", aPage.Value);
                Assert.Contains("1 Erste Hilfe - 1.1 Notruf und Eigenschutz", aPage.Value);
                Assert.Contains("A Grundlagen - A.2 Rettungskette", aPage.Value);
                // No "::" may be left in the text, so no identifier remains as plain text on the
                // page.
                Assert.DoesNotContain("::", aPage.Value);
            }
        }

        [Fact]
        public void StressFactorAndLocationDataPagesAndTheStressFactorList()
        {
            XElement aList = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Belastungsfaktoren", "Übersicht"));
            Assert.Equal("Belastungsfaktoren", GetTitle(aList));
            // The list links seven stress factors, Regen among them.
            Assert.Equal(7, GetLinks(aList).Length);
            Assert.Contains("StressFactor::Regen", GetLinks(aList));

            XElement aStressFactor = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Belastungsfaktoren", "Regen"));
            Assert.Equal("Belastungsfaktor: Regen", GetTitle(aStressFactor));
            Assert.Contains("Gruppe: Wetter", aStressFactor.Value);

            XElement aLocation = DocumentServer.GetDocument(GetUniformDocumentIdentifier("Notfallorte", "Radweg"));
            Assert.Equal("Notfallort: Radweg", GetTitle(aLocation));
            // A location page links one study script by "StudyScriptByTitleChain::" followed by
            // four titles separated by dots.
            Assert.Equal(new[] { "StudyScriptByTitleChain::Sturz vom Fahrrad.Radweg.Sanitätsdienst (San).rechts" }, GetLinks(aLocation));
        }

        [Fact]
        public void ExaminationAndInformationPagesThroughTheTree()
        {
            // The heading (first paragraph) of each page the examination and information topics lead to.
            Assert.Equal(new[] { "Fragenkatalog: Einsatzorganisation", "Selbsttest: Sanitätsdienstliche Grundlagen" },
                new[]
                {
                    GetUniformDocumentIdentifier("Fragebögen der Fähigkeiten", "Einsatzorganisation"),
                    GetUniformDocumentIdentifier("Selbststudium", "Sanitätsdienstliche Grundlagen")
                }.Select(aIdentifier => DocumentServer.GetDocument(aIdentifier).Descendants(Wpf + "Paragraph").First().Value));
        }

        [Fact]
        public void WrongIdentifiersAreRejected()
        {
            // No "::" separator at all.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("Startseite"));
            // More "::" parts than the identifier takes.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("XhtmlFilePath::a::b::c"));
            // A kind that DocumentServer does not know.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("Unbekannt::x"));
            // Two "|" parts where the shipped XmlXsltPair has three.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("XmlXsltPair::StressFactors|x.xslt"));
            // No "." part, unlike "Presentations.SectionTopics" in the tree.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("SanTrainingIndex::BasicTraining"));
            // A page suffix other than the shipped "BasicTraining.01".
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("SanTrainingPage::BasicTraining.99"));
            // Two titles in the chain, where the shipped location link has four.
            Assert.Throws<GarbeLor>(() => DocumentServer.GetDocument("StudyScriptByTitleChain::Fahrradsturz.Straße"));
        }
    }
}
