/*
 * Tests the case-study side of the program: loading the shipped catalogues, rendering error
 * reports and presentation slides to WPF FlowDocument XAML, marking broken studies in the study
 * list, the user data switch, stress factors and adjustment expressions that rewrite a script
 * record, the location split and transforms of MedicalRecordFactory, and the shipped search index.
 * Record tests each start from a freshly parsed CreateRecord result, so they may change it freely.
 * Tests that add studies or files undo that in finally, because every class in the collection
 * shares the provider singletons.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class StudiesTests
    {
        /// <summary>
        /// The title of the shipped study that the catalogue, list, stress factor and search tests
        /// look up.
        /// </summary>
        private const string Study = "Sturz vom Fahrrad";

        /// <summary>
        /// Element names are compared as namespace plus local name, so every WPF element lookup
        /// below combines this namespace with the local name.
        /// </summary>
        private static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private readonly SuiteFixture mySuite;

        public StudiesTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
            // xUnit builds a new instance for each test, so LoadData runs before every test in
            // this class.
            MedicalRecordProvider.Instance.LoadData();
        }

        /// <summary>
        /// A script record in the shape MedicalRecordFactory builds it (the factory itself draws the
        /// body figure through a WPF type, so the record is laid out here).
        /// </summary>
        private static XElement CreateRecord()
        {
            // Each call parses a new tree. The three Location messages, with a Reference on the
            // middle one, feed the split tests. The Pupillen statement with ValueDecoration feeds
            // the call sheet test, and the three MedicalAid statements are the list that the
            // adjustment expressions extend.
            return XElement.Parse(
                "<MedicalRecord Type='Study' Class='Drehbuch'>" +
                "<SequenceSpecification><Study Title='Fall'><Statement>Sturz vom Fahrrad</Statement></Study></SequenceSpecification>" +
                "<Announcements><Announcement Qualification='San' Title='Sanitätsdienst (San)'><Message>Sanitätsdienst zum Radweg</Message></Announcement></Announcements>" +
                "<Scene><Weather><Report>Spring</Report></Weather><Location Title='Radweg'><Message>Ein Mann sitzt am Boden.</Message><Message Reference='Zeitung.xhtml'>Zeitung</Message><Message>Eine Passantin wartet.</Message></Location></Scene>" +
                "<Actors><Actor Part='Patient' Title='Patient'>" +
                "<Keywords><Fields><Statement>C - Chirurgischer Notfall</Statement></Fields></Keywords>" +
                "<Diagnostic><Results><Consciousness Title='Bewusstsein'><Statement Prefix='Lage:'>orientiert</Statement><Statement Prefix='Pupillen:' ValueDecoration='Inconspicuous'>ohne Befund</Statement></Consciousness></Results>" +
                "<Findings><Reannouncement><Statement>Unterarmfraktur</Statement></Reannouncement></Findings></Diagnostic>" +
                "<Treatment><MedicalAid Title='Hilfeleistungen'><Statement>Notruf absetzen</Statement><Statement>Arm mit Vakuumschiene schienen</Statement><Statement>Vitalfunktionen überwachen</Statement></MedicalAid></Treatment>" +
                "<Material><Equipment><Statement>Vakuumschiene</Statement></Equipment></Material>" +
                "</Actor></Actors><Comments /></MedicalRecord>");
        }

        [Fact]
        public void ShippedCataloguesLoad()
        {
            MedicalRecordProvider aProvider = MedicalRecordProvider.Instance;
            Assert.Equal(new[] { "Unterarmfraktur" }, aProvider.GetEmergencyTitles(Study).Select(aTitle => aTitle.Value));
            Assert.Equal(new[] { "Radweg" }, aProvider.GetLocationTitles(Study).Select(aTitle => aTitle.Value));
            // The location titled "allgemein" is expected to carry "-" in its Titel attribute.
            Assert.Equal("-", aProvider.GetLocationByTitle("allgemein").Attribute("Titel").Value);
            Assert.True(aProvider.DataStudysData.Elements("Fallbeispiel").Any());
            Assert.Single(aProvider.GetLocationExpressions());
            Assert.Single(aProvider.GetQualificationExpressions());
            // This is the same text that the adjustment expressions insert into the treatment list
            // further down.
            Assert.Equal("Wärme erhalten", aProvider.ExtensionsTreatments.Single().Value);
        }

        [Fact]
        public void ErrorReportShowsExceptionsAndFrames()
        {
            // The report holds a WPF Canvas drawing, an outer and an inner exception, and two
            // stack items. The Application item is split into Namespace, MethodName and
            // ArgumentList, while the System item has only a Signature.
            XElement aReport = new XElement("ErrorReport",
                new XElement("GarralioMan", new XElement("Drawing", new XElement(Wpf + "Canvas", new XAttribute("Width", "200")))),
                new XElement("ExceptionTrace",
                    new XElement("Exception", new XElement("Text", "außen"), new XElement("Type", "TorneNex.SymeLix.GarbeLor")),
                    new XElement("Exception", new XElement("Text", "innen"), new XElement("Type", "System.ArgumentException"))),
                new XElement("StackTrace",
                    new XElement("StackItem", new XAttribute("Origin", "Application"),
                        new XElement("Artefact", new XElement("Namespace", "TorneNex.SymeLix."), new XElement("MethodName", "Study.Load"), new XElement("ArgumentList", "()"))),
                    new XElement("StackItem", new XAttribute("Origin", "System"),
                        new XElement("Artefact", new XElement("Signature", "System.Linq.Enumerable.Single()")))));

            XElement aDocument = ErrorReportXamlEngine.GetErrorReportXamlXElement(aReport);

            Assert.Equal(Wpf + "FlowDocument", aDocument.Name);
            Assert.Single(aDocument.Descendants(Wpf + "Canvas"));
            // Sections are found by their Name attribute. Single fails if the section is missing
            // or appears twice.
            XElement aExceptions = aDocument.Descendants(Wpf + "Section").Single(aSection => aSection.Attribute("Name").Value == "ExceptionTrace");
            Assert.Contains("außen", aExceptions.Value);
            Assert.Contains("System.ArgumentException", aExceptions.Value);
            XElement aFrames = aDocument.Descendants(Wpf + "Section").Single(aSection => aSection.Attribute("Name").Value == "StackTrace");
            Assert.Equal(3, aFrames.Elements(Wpf + "Paragraph").Count());
            Assert.Contains("Study.Load", aFrames.Value);
        }

        [Fact]
        public void StudyListMarksUnreadableStudyFiles()
        {
            string aFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "Fallbeispiel--Kaputt.xml");
            // The unclosed tag makes the file unparsable, so no study title can be read from it.
            File.WriteAllText(aFilePath, "<Fallbeispiel");
            MedicalRecordProvider.Instance.AddStudy(aFilePath, "User");
            try
            {
                // A readable shipped study is listed under its own title, with the shipped tooltip
                // and no ForegroundColor element.
                XElement aItem = StudyListProvider.TitleItems.Single(aTitleItem => aTitleItem.Element("Title").Value == Study);
                Assert.Equal(Study, aItem.Element("DisplayTitle").Value);
                Assert.Equal("SymeLix geliefertes Fallbeispiel", aItem.Element("ToolTip").Value);
                Assert.Null(aItem.Element("ForegroundColor"));

                // The unreadable study is listed under its file name and marked with an Error
                // element, strikethrough text and a tooltip beginning "Datei '".
                XElement aError = StudyListProvider.TitleItems.Single(aTitleItem => aTitleItem.Element("Title").Value == "Fallbeispiel--Kaputt.xml");
                Assert.NotNull(aError.Element("Error"));
                Assert.Equal("Strikethrough", aError.Element("TextDecorations").Value);
                Assert.StartsWith("Datei '", aError.Element("ToolTip").Value);
            }
            finally
            {
                // Removal uses the same text that identifies the item in the list: the file name
                // here, and the title in the next test.
                MedicalRecordProvider.Instance.RemoveStudy("Fallbeispiel--Kaputt.xml");
            }
        }

        [Fact]
        public void StudyListMarksAStudyWhoseVersionLacksItsRemark()
        {
            // The documents of a study read each Version's remark.
            XElement aStudy = XElement.Load(mySuite.ApplicationPath(@"Data-Pool\Trainings\Grundlagen-Sanitaetsdienst\Fallbeispiel--Sturz-von-der-Leiter.xml"));
            // The assignment chains from right to left, so Name and Titel both become the new
            // title and do not clash with the shipped study.
            aStudy.Attribute("Name").Value = aStudy.Attribute("Titel").Value = "Ohne Bemerkung";
            // Element returns the first Version of Historie. Only that Version loses its Bemerkung
            // attribute.
            aStudy.Element("Historie").Element("Version").Attribute("Bemerkung").Remove();
            string aFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "Fallbeispiel--Ohne-Bemerkung.xml");
            aStudy.Save(aFilePath);
            MedicalRecordProvider.Instance.AddStudy(aFilePath, "User");
            try
            {
                // Single also checks that the renamed study appears in the list exactly once.
                Assert.NotNull(StudyListProvider.TitleItems.Single(aTitleItem => aTitleItem.Element("Title").Value == "Ohne Bemerkung").Element("Error"));
            }
            finally
            {
                MedicalRecordProvider.Instance.RemoveStudy("Ohne Bemerkung");
            }
        }

        [Fact]
        public void SwitchingTheUserDataOffDropsAUserStudy()
        {
            // A user case study; the Daten menu sets the switch of the three providers and reloads them.
            XElement aStudy = XElement.Load(mySuite.ApplicationPath(@"Data-Pool\Trainings\Grundlagen-Sanitaetsdienst\Fallbeispiel--Sturz-von-der-Leiter.xml"));
            aStudy.Attribute("Name").Value = aStudy.Attribute("Titel").Value = "Leitersturz";
            string aFilePath = mySuite.ApplicationPath(@"Data-User\Fallbeispiele\Fallbeispiel--Leitersturz.xml");
            // The Fallbeispiele folder may not exist, so it is created before the save.
            Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
            aStudy.Save(aFilePath);
            try
            {
                SetUserData(true);
                Assert.Contains(StudyListProvider.TitleItems, aItem => aItem.Element("Title").Value == "Leitersturz");
                SetUserData(false);
                Assert.DoesNotContain(StudyListProvider.TitleItems, aItem => aItem.Element("Title").Value == "Leitersturz");
            }
            finally
            {
                // The file is deleted before the reload switches the user data back on, so the
                // providers come back without this study for later tests.
                File.Delete(aFilePath);
                SetUserData(true);
            }
        }

        /// <summary>
        /// All three flags are set before any provider reloads, so each reload sees the same switch
        /// state.
        /// </summary>
        private static void SetUserData(bool theFlag)
        {
            MedicalRecordProvider.Instance.WithUserData = TrainingsProvider.Instance.WithUserData = ExercisesProvider.Instance.WithUserData = theFlag;
            MedicalRecordProvider.Instance.ReloadData();
            TrainingsProvider.Instance.ReloadData();
            ExercisesProvider.Instance.ReloadData();
        }

        [Fact]
        public void StressFactorsChangeTheRecord()
        {
            XElement aRecord = CreateRecord();
            StressFactorHandler aHandler = new StressFactorHandler(aRecord);

            // Stress factors are looked up by title. This one replaces the first Message, which
            // belongs to the announcement, and records the correct message as a Comment.
            aHandler.ProcessStressFactor(StressFactorsProvider.Instance.GetStressFactor("abgeschwächte Meldung"));
            Assert.Equal("Sie erhalten den Einsatzauftrag: 'gestürzte Person; Krankentransport'.", aRecord.Descendants("Message").First().Value);
            Assert.Equal("Die richtige Meldung ist: Sanitätsdienst zum Radweg", aRecord.Element("Comments").Element("Comment").Element("Statement").Value);

            aHandler.ProcessStressFactor(StressFactorsProvider.Instance.GetStressFactor("Regen"));
            Assert.Equal("Rain", aRecord.Element("Scene").Element("Weather").Element("Report").Value);

            // Once the factor has removed the equipment, the same factor is expected to count as
            // absurd for this record.
            XElement aMissingEquipment = StressFactorsProvider.Instance.GetStressFactor("fehlende Vakuumschiene");
            aHandler.ProcessStressFactor(aMissingEquipment);
            Assert.Empty(aRecord.Descendants("Equipment").Elements());
            Assert.False(aHandler.IsStressFactorNotAbsurd(aMissingEquipment));

            // A multiple emergency stress factor adds the emergency of the same title to the study's own.
            string[] aEmergencyTitles = StressFactorsProvider.Instance.FilterMultipleEmergencyStressFactorsFromStressFactorList(new[] { "Regen", "Unterarmfraktur" });
            Assert.Equal(new[] { "Unterarmfraktur" }, aEmergencyTitles);
            Assert.Equal(2, MedicalRecordProvider.Instance.GetEmergencys(Study, aEmergencyTitles).Count());
            // When no title survives, the test expects null rather than an empty array.
            Assert.Null(StressFactorsProvider.Instance.FilterMultipleEmergencyStressFactorsFromStressFactorList(new[] { "Regen" }));
        }

        [Fact]
        public void AdjustmentExpressionsInsertOnceAndRecordErrors()
        {
            XElement aRecord = CreateRecord();
            XElement aPatient = aRecord.Element("Actors").Element("Actor");
            ExpressionHandler aHandler = new ExpressionHandler(aPatient);
            // Two passes over the adjustment expressions check that "Wärme erhalten" is inserted
            // only once, after the splint statement and before the monitoring one.
            for (int i = 0; i < 2; i++)
                foreach (XElement aExpression in MedicalRecordProvider.Instance.GetAdjustmentExpressions())
                    aHandler.ProcessExpression(new Expression(aExpression));
            Assert.Equal(new[] { "Notruf absetzen", "Arm mit Vakuumschiene schienen", "Wärme erhalten", "Vitalfunktionen überwachen" },
                aPatient.Descendants("MedicalAid").Elements("Statement").Select(aStatement => aStatement.Value));

            XElement aOtherRecord = CreateRecord();
            // Changing the keyword from the surgical to the internal emergency means no expression
            // applies, so the three original statements stay.
            aOtherRecord.Descendants("Fields").Single().Element("Statement").Value = "I - Internistischer Notfall";
            foreach (XElement aExpression in MedicalRecordProvider.Instance.GetAdjustmentExpressions())
                new ExpressionHandler(aOtherRecord).ProcessExpression(new Expression(aExpression));
            Assert.Equal(3, aOtherRecord.Descendants("MedicalAid").Elements("Statement").Count());

            // The handler here works on the whole record, and the target path does not exist. The
            // failure is expected to be written into the record as Errors/Error rather than
            // thrown.
            new ExpressionHandler(aOtherRecord).ProcessExpression(new Expression(XElement.Parse("<Expression><Operator>ModifyText</Operator><OperantT>/Scene/Missing</OperantT><OperantS>|a|b|</OperantS></Expression>")));
            Assert.Equal("Expression Handler Exception", aOtherRecord.Element("Errors").Element("Error").Element("Message").Attribute("Title").Value);
        }

        [Fact]
        public void LocationSplitMovesTheNewsCuttingToTheScene()
        {
            // RecreateLocationData returns the record. The test then reads the rebuilt Location
            // from its Scene.
            XElement aLocation = new MedicalRecordFactory().RecreateLocationData(CreateRecord()).Element("Scene").Element("Location");

            // The messages up to and including the referenced "Zeitung" go to LocationScene, the
            // later ones go to LocationPatient, and none stay directly under Location.
            Assert.Equal(new[] { "Ein Mann sitzt am Boden.", "Zeitung" }, aLocation.Element("LocationScene").Elements("Message").Select(aMessage => aMessage.Value));
            Assert.Equal(new[] { "Eine Passantin wartet." }, aLocation.Element("LocationPatient").Elements("Message").Select(aMessage => aMessage.Value));
            Assert.Empty(aLocation.Elements("Message"));
        }

        [Fact]
        public void LocationSplitKeepsThePatientLinesInTheirOrder()
        {
            XElement aRecord = CreateRecord();
            // A fourth message appended after the others must follow "Eine Passantin wartet." in
            // the patient part.
            aRecord.Element("Scene").Element("Location").Add(new XElement("Message", "Ein Hund bellt."));

            XElement aLocation = new MedicalRecordFactory().RecreateLocationData(aRecord).Element("Scene").Element("Location");

            Assert.Equal(new[] { "Eine Passantin wartet.", "Ein Hund bellt." }, aLocation.Element("LocationPatient").Elements("Message").Select(aMessage => aMessage.Value));
        }

        [Fact]
        public void CallSheetAndProcessingRewriteTheScript()
        {
            MedicalRecordFactory aFactory = new MedicalRecordFactory();

            // The call sheet keeps "orientiert" but shows "wie vorgefunden" for the Pupillen
            // statement while keeping its ValueDecoration. It drops Reannouncement and Material.
            XElement aCallSheet = aFactory.TransformStudyScriptDataToCallSheetData(CreateRecord());
            Assert.Equal("Disposition", aCallSheet.Attribute("Class").Value);
            XElement aResults = aCallSheet.Descendants("Results").Single();
            Assert.Equal(new[] { "orientiert", "wie vorgefunden" }, aResults.Descendants("Statement").Select(aStatement => aStatement.Value));
            Assert.Equal("Inconspicuous", aResults.Descendants("Statement").Last().Attribute("ValueDecoration").Value);
            Assert.Empty(aCallSheet.Descendants("Reannouncement"));
            Assert.Empty(aCallSheet.Descendants("Material"));

            XElement aProcessing = aFactory.TransformStudyScriptDataToProcessingData(CreateRecord());
            Assert.Equal("Versorgungsplan", aProcessing.Attribute("Class").Value);
            // The single MedicalAid list becomes two lists, titled special first and general
            // second. Only the general list's statements are checked.
            Assert.Equal(new[] { "Hilfeleistungen - speziell", "Hilfeleistungen - allgemein" }, aProcessing.Descendants("MedicalAid").Select(aList => aList.Attribute("Title").Value));
            Assert.Equal(new[] { "Notruf absetzen", "Vitalfunktionen überwachen" }, aProcessing.Descendants("MedicalAid").Last().Elements("Statement").Select(aStatement => aStatement.Value));
        }

        [Fact]
        public void PresentationSlideLinksTheOtherSlides()
        {
            // The key is the study title, "##" and the slide name. The Meldung slide shows the
            // announcement text.
            XElement aSlide = MedicalPresentationRecordXamlEngine.GetPresentationXamlXElement(Study + "##Meldung", CreateRecord());

            Assert.Contains("Sanitätsdienst zum Radweg", aSlide.Value);
            // Spans with a Tag are the links. The slide links to the other slides but not to
            // itself.
            string[] aLinks = aSlide.Descendants(Wpf + "Span").Where(aSpan => aSpan.Attribute("Tag") != null).Select(aSpan => aSpan.Attribute("Tag").Value).ToArray();
            Assert.Contains("/Presentation/Deckblatt", aLinks);
            Assert.Contains("/Presentation/Material", aLinks);
            Assert.DoesNotContain("/Presentation/Meldung", aLinks);
            // An unknown slide name is expected to throw GarbeLor.
            Assert.Throws<GarbeLor>(() => MedicalPresentationRecordXamlEngine.GetPresentationXamlXElement(Study + "##Folie", CreateRecord()));
        }

        [Fact]
        public void SearchFindsTheShippedStudyInTheShippedIndex()
        {
            // The shipped index, as the product data's query run (QueryDataCreator, StudyQueryCreator)
            // writes it from the shipped catalogues.
            XElement aFindings = StudyQueryFactory.GetFindings("fraktur", true);
            Assert.Equal(Study, aFindings.Element("Studys").Elements("Study").Single().Element("Title").Value);
            Assert.Contains("Unterarmfraktur", aFindings.Descendants("Finding").Select(aFinding => aFinding.Value));

            // Terms joined by "&" must all match: fraktur with Vakuum finds the study, and fraktur
            // with Verbrühung finds none.
            XElement aBoth = StudyQueryFactory.GetFindings("fraktur&Vakuum", false);
            Assert.Single(aBoth.Element("Studys").Elements("Study"));
            Assert.Empty(aBoth.Descendants("Findings"));
            Assert.Empty(StudyQueryFactory.GetFindings("fraktur&Verbrühung", true).Element("Studys").Elements("Study"));

            XElement aDocument = XElement.Parse(StudyQueryXamlEngine.GetQueryXamlDocument("Vakuumschiene", true));
            // The query XAML links each hit through a Span whose Tag is "StudyDataPage::" followed
            // by the study title.
            Assert.Contains(aDocument.Descendants(Wpf + "Span"), aSpan => (string)aSpan.Attribute("Tag") == "StudyDataPage::" + Study);
        }
    }
}
