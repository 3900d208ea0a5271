/*
 * Tests three start-up paths against the shared temporary suite: an XML status report rendered
 * through the XmlXsltPair document route into a FlowDocument, a provider load over an emptied user
 * folder, and a release list driving ApplicationsEditionDataCreator from a source folder to a
 * target folder. Each test first writes its inputs below the fixture's suite or application folder
 * and then calls the code under test.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// Joining the "Suite" collection shares the SuiteFixture, and xUnit does not run tests of one
    /// collection in parallel, so the current directory and the provider singletons stay consistent
    /// between tests.
    /// </summary>
    [Collection("Suite")]
    public class StartTests
    {
        private readonly SuiteFixture mySuite;

        public StartTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
        }

        [Fact]
        public void XmlXsltPairTransformsWithAStylesheetRelativeToTheApplicationRoot()
        {
            // The report is saved inside the suite folder so that the document key can name it by
            // an absolute path.
            string aDataFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "StatusReport.xml");
            new XElement("StatusReport",
                CreatorProgressData.GetTitleProgressData("Titel").ProgressInformation,
                CreatorProgressData.GetActionProgressData("- copy failed").ProgressInformation).Save(aDataFilePath);

            // The key is "XmlXsltPair::", then the data path, "|", the stylesheet path and
            // "|Status". The stylesheet path is relative and resolves against the application
            // folder that the fixture made current.
            XElement aDocument = DocumentServer.GetDocument(string.Format("XmlXsltPair::{0}|Data\\Xslt\\StatusReport-Xaml.xslt|Status", aDataFilePath));

            XNamespace aWpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            Assert.Equal(aWpf + "FlowDocument", aDocument.Name);
            XElement[] aParagraphs = aDocument.Elements(aWpf + "Paragraph").ToArray();
            // The paragraphs are expected in the order of the report's entries: the title first,
            // then the action.
            Assert.Equal(new[] { "Titel", "- copy failed" }, aParagraphs.Select(aParagraph => aParagraph.Value.Trim()));
            Assert.Equal("Red", aParagraphs[0].Attribute("Background").Value);
            Assert.Equal("Red", aParagraphs[1].Attribute("Foreground").Value);
        }

        [Fact]
        public void AUserFolderWithoutCaseStudiesDoesNotStopTheStart()
        {
            // As an Applications edition leaves it: an empty Data-User (the edit tests leave an
            // empty Fallbeispiele folder there).
            string aUserDirectoryPath = mySuite.ApplicationPath("Data-User");
            // The folder is deleted recursively and recreated empty, which drops any Fallbeispiele
            // folder that other tests left behind.
            if (Directory.Exists(aUserDirectoryPath)) Directory.Delete(aUserDirectoryPath, true);
            Directory.CreateDirectory(aUserDirectoryPath);
            try
            {
                MedicalRecordProvider.Instance.LoadData();
                Assert.True(MedicalRecordProvider.Instance.IsStudyTitle("Sturz vom Fahrrad"));
            }
            finally
            {
                // This cleanup runs in finally, so later tests in the collection start without
                // this Data-User folder even if an assertion fails.
                Directory.Delete(aUserDirectoryPath, true);
            }
        }

        [Fact]
        public void ReleaseListCreatesCopiesAndCreatesFiles()
        {
            string aSource = Path.Combine(mySuite.SuiteDirectoryPath, "EditionSource");
            string aTarget = Path.Combine(mySuite.SuiteDirectoryPath, "EditionTarget");
            Directory.CreateDirectory(Path.Combine(aSource, "Data"));
            File.WriteAllText(Path.Combine(aSource, "Data", "a.xml"), "<a/>");
            // The release list is read from ReleaseManager below the application folder. Its file
            // name ends in "--GapTest", the same text that is passed to CreateController.
            Directory.CreateDirectory(mySuite.ApplicationPath("ReleaseManager"));
            new XElement("ReleaseList",
                new XElement("Item", new XAttribute("Action", "Create"), new XAttribute("Type", "Directory"), new XAttribute("TargetPath", "Logs")),
                new XElement("Item", new XAttribute("Action", "Copy"), new XAttribute("Type", "File"), new XAttribute("SourcePath", "Data\\a.xml"), new XAttribute("TargetPath", "Data\\a.xml")),
                new XElement("Item", new XAttribute("Action", "Create"), new XAttribute("Type", "File"), new XAttribute("TargetPath", "Data-User\\Notes.txt")))
                .Save(mySuite.ApplicationPath("ReleaseManager\\ReleaseList--GapTest.xml"));

            // The controller's argument selects the list. With "Missing" no matching file exists,
            // and Create then returns false.
            DataCreationController aController = SuiteFixture.CreateController("GapTest");
            Assert.True(new ApplicationsEditionDataCreator(aController).Create(aSource, aTarget));

            Assert.True(Directory.Exists(Path.Combine(aTarget, "Logs")));
            Assert.Equal("<a/>", File.ReadAllText(Path.Combine(aTarget, "Data", "a.xml")));
            // An item with Action Create and Type File is expected to yield an empty file.
            Assert.Equal("", File.ReadAllText(Path.Combine(aTarget, "Data-User", "Notes.txt")));
            Assert.Equal(0, aController.LogBook.NumberOfErrorLogs);

            // A release list that is missing fails the run.
            DataCreationController aFailing = SuiteFixture.CreateController("Missing");
            Assert.False(new ApplicationsEditionDataCreator(aFailing).Create(aSource, aTarget));
        }
    }
}
