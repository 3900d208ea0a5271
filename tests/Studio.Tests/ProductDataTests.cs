/*
 * Runs the product data creators against the folders of the shared suite fixture. Each test lays
 * out its input (PNG templates drawn with System.Drawing, XHTML pages, XML lists) and runs one or
 * more creators, each on a controller from SuiteFixture.CreateController. It then loads what they
 * wrote with LINQ to XML and checks it against the input or the shipped data. KeepFiles snapshots
 * the named application files before a run and puts them back after it, deleting any that did not
 * exist before. WithBackslashLinks wraps the runs that read folders through backslash-written
 * paths. The xUnit "Suite" collection keeps these tests from running in parallel with the other
 * tests of that collection, which share the same folders.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// The product data creators as the StudioWindow runs them: one controller on a reporting,
    /// cancellable worker, the creator's Create, then the status report.
    /// </summary>
    [Collection("Suite")]
    public class ProductDataTests
    {
        /// <summary>
        /// Every element lookup in the written XHTML pages must be qualified with this namespace,
        /// because the pages declare it as their default; an unqualified Element or Descendants
        /// call finds nothing.
        /// </summary>
        private static readonly XNamespace Xhtml = "http://www.w3.org/1999/xhtml";

        /// <summary>
        /// The fixture that xUnit injects through the collection; it gives the suite and
        /// application folders that every test here reads and writes.
        /// </summary>
        private readonly SuiteFixture mySuite;

        public ProductDataTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
        }

        /// <summary>
        /// Joins a backslash-written path to the suite folder with the running platform's
        /// separator, so on a slash platform @"Sf-Pictures\Icons\A.png" becomes
        /// "Sf-Pictures/Icons/A.png" below SuiteDirectoryPath.
        /// </summary>
        private string SuitePath(string theRelativePath)
        {
            return Path.Combine(mySuite.SuiteDirectoryPath, theRelativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The using disposes the handle that LinkWindowsNames returns as soon as theRun ends,
        /// including when an assertion inside it throws.
        /// </summary>
        private void WithBackslashLinks(Action theRun, params string[] theRelativePaths)
        {
            using (mySuite.LinkWindowsNames(theRelativePaths)) theRun();
        }

        /// <summary>
        /// Draws a 40x40 PNG with a red filled circle, making its folder first, so an icon creator
        /// has a readable template image to work from.
        /// </summary>
        private static void DrawPng(string theFilePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(theFilePath));
            using (Bitmap aBitmap = new Bitmap(40, 40))
            {
                // The Graphics is disposed at the end of this statement, so drawing is finished
                // before the bitmap is saved below.
                using (Graphics aGraphics = Graphics.FromImage(aBitmap))
                    aGraphics.FillEllipse(Brushes.Red, 4, 4, 32, 32);
                aBitmap.Save(theFilePath, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Runs theRun with the files named kept as they were: the creators rewrite shipped
        /// registers and overviews of the suite.
        /// </summary>
        private void KeepFiles(Action theRun, params string[] theRelativePaths)
        {
            // Resolves each relative path to the application folder and reads its current text;
            // null marks a file that did not exist, so the restore deletes it instead of writing
            // it back.
            string[] aFilePaths = theRelativePaths.Select(mySuite.ApplicationPath).ToArray();
            string[] aContents = aFilePaths.Select(aPath => File.Exists(aPath) ? File.ReadAllText(aPath) : null).ToArray();
            // The restore runs in finally, so a failing assertion inside theRun still leaves the
            // shipped files as they were.
            try
            {
                theRun();
            }
            finally
            {
                for (int i = 0; i < aFilePaths.Length; i++)
                {
                    // A file that the run created but that did not exist before, such as a test
                    // XHTML page, is removed; File.Delete does nothing when the file is already
                    // gone.
                    if (aContents[i] == null)
                        File.Delete(aFilePaths[i]);
                    else
                        File.WriteAllText(aFilePaths[i], aContents[i]);
                }
            }
        }

        /// <summary>
        /// Each of the four icon creators turns its family's "-Test" template into six icon sizes,
        /// registers them under the family element of Icons.xml and stamps the register with
        /// today's date.
        /// </summary>
        [Fact]
        public void TemplateIconFamiliesBecomeSixSizesEachInTheRegister()
        {
            // The creators run in this order, each with its own controller; every one must report
            // true.
            Func<DataCreationController, bool>[] aCreators =
            {
                aController => new AgeGroupIconsCreator(aController).Create(),
                aController => new ApplicationIconsCreator(aController).Create(),
                aController => new LateralityIconsCreator(aController).Create(),
                aController => new QualificationIconsCreator(aController).Create()
            };
            // The family names serve both as template file prefixes and as element names in the
            // register.
            string[] aFamilies = { "Altersgruppe", "Applikation", "Seitigkeit", "Qualifikation" };
            foreach (string aFamily in aFamilies)
                DrawPng(SuitePath(string.Format(@"Sf-Pictures\Icons\Templates\{0}-Test.png", aFamily)));
            // The output folder is made up front because the creators write the icon files into
            // it.
            Directory.CreateDirectory(SuitePath(@"Sf-Images\Data\Icons\Images"));

            KeepFiles(() =>
            {
                foreach (Func<DataCreationController, bool> aCreator in aCreators)
                    Assert.True(aCreator(SuiteFixture.CreateController(null, "Test")));

                XElement aRegister = XElement.Load(mySuite.ApplicationPath(@"Data\Images\Icons.xml"));
                foreach (string aFamily in aFamilies)
                {
                    // For family "Seitigkeit" and size "016" the expected identifier is
                    // "Icon::Seitigkeit-Test::016x016". Assert.Equal compares whole sequences, so
                    // the family element must hold exactly these six icons, in ascending size.
                    Assert.Equal(new[] { "016", "032", "048", "064", "096", "128" }.Select(aSize => string.Format("Icon::{0}-Test::{1}x{1}", aFamily, aSize)),
                        aRegister.Element(aFamily).Elements("Icon").Select(aIcon => aIcon.Attribute("UniformIconIdentifier").Value));
                    // Checking the width of the 128 file shows that the 40x40 template was scaled
                    // up, not just copied.
                    using (Bitmap aIcon = new Bitmap(SuitePath(string.Format(@"Sf-Images\Data\Icons\Images\{0}-Test--128x128.png", aFamily))))
                        Assert.Equal(128, aIcon.Width);
                }
                // Version must match today's date in yyyy-MM-dd form, so the register is restamped
                // on each run.
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), aRegister.Attribute("Version").Value);
            }, @"Data\Images\Icons.xml");
        }

        /// <summary>
        /// Writes an XHTML page below the application folder (its folder made if missing).
        /// </summary>
        private string WriteXhtml(string theRelativePath, string theTitle, string theBody, string theBodyAttributes = "")
        {
            string aFilePath = mySuite.ApplicationPath(theRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
            // The title goes into both <title> and the h1 span, and theBodyAttributes lands inside
            // the body tag. With the default "", the tag reads "<body >".
            File.WriteAllText(aFilePath, string.Format("<html xmlns='http://www.w3.org/1999/xhtml'><head><title>{0}</title></head><body {2}><h1><span>{0}</span></h1>{1}</body></html>", theTitle, theBody, theBodyAttributes));
            return aFilePath;
        }

        /// <summary>
        /// One procedure page yields an acronym entry, a score entry and a colour code section on
        /// the colour codes page.
        /// </summary>
        [Fact]
        public void ProcedureTagsBecomeAcronymsScoresAndTheColorCodesPage()
        {
            // The folder is made because PageColorCodesCreator writes Farbcodes.xhtml into it.
            Directory.CreateDirectory(mySuite.ApplicationPath(@"Data\Equipment\Text"));
            KeepFiles(() =>
            {
                // The data.acronym div feeds the acronyms list and the data.score body attribute
                // feeds the scores list. The div of class Farbcode, with its h3 title, feeds the
                // colour codes page.
                WriteXhtml(@"Data\Procedures\Text\Test-Bewusstsein.xhtml", "Praxisanleitung: Bewusstsein prüfen",
                    "<div data.acronym='GCS' data.acronym-title='Glasgow Coma Scale'><p><span>Text</span></p></div>" +
                    "<div class='Farbcode'><h3><span>Farbcode Grün</span></h3><p><span>grün</span></p></div>",
                    "data.score='Glasgow Coma Scale'");

                // All three creators run while the links for the procedures text folder exist.
                WithBackslashLinks(() =>
                {
                    Assert.True(new AcronymsDataCreator(SuiteFixture.CreateController(null, "Test")).Create());
                    Assert.True(new ScoresDataCreator(SuiteFixture.CreateController(null, "Test")).Create());
                    Assert.True(new PageColorCodesCreator(SuiteFixture.CreateController(null, "Test")).Create());
                }, @"Data\Procedures\Text");

                // Single fails if GCS is listed zero times or twice, so the acronym must be
                // collected exactly once.
                XElement aAcronym = XElement.Load(mySuite.ApplicationPath(@"Data\Documents\Overviews\Acronyms.xml")).Elements("Acronym").Single(aItem => aItem.Element("AcronymCode").Value == "GCS");
                Assert.Equal("Glasgow Coma Scale", aAcronym.Element("AcronymTitle").Value);
                // SourceTitle carries the page's full title, prefix included.
                Assert.Equal("Praxisanleitung: Bewusstsein prüfen", aAcronym.Element("SourceTitle").Value);
                Assert.Contains(XElement.Load(mySuite.ApplicationPath(@"Data\Documents\Overviews\Scores.xml")).Elements("Score"),
                    aItem => aItem.Element("ScoreTitle").Value == "Glasgow Coma Scale" && aItem.Element("SourceTitle").Value == "Praxisanleitung: Bewusstsein prüfen");

                // Below the template's h1 the colour code comes with an h2 and a link back to its procedure.
                XElement aColorCode = XElement.Load(mySuite.ApplicationPath(@"Data\Equipment\Text\Farbcodes.xhtml")).Descendants(Xhtml + "div").Single(aItem => aItem.Attribute("data.color-code-title")?.Value == "Farbcode Grün");
                Assert.Equal("Farbcode Grün", aColorCode.Element(Xhtml + "h2").Value);
                // The section must hold exactly one link.
                XElement aLink = aColorCode.Descendants(Xhtml + "a").Single();
                // The link text drops the "Praxisanleitung: " part of the page title, leaving
                // "Bewusstsein prüfen".
                Assert.Equal("Bewusstsein prüfen", aLink.Value);
                Assert.Equal("UniformDocumentIdentifier", (string)aLink.Attribute("class"));
                // The href is the document identifier scheme "XhtmlFilePath::" followed by the
                // backslash path of the source page.
                Assert.StartsWith(@"XhtmlFilePath::Data\Procedures\Text", aLink.Attribute("href").Value);
            }, @"Data\Procedures\Text\Test-Bewusstsein.xhtml", @"Data\Documents\Overviews\Acronyms.xml", @"Data\Documents\Overviews\Scores.xml", @"Data\Equipment\Text\Farbcodes.xhtml");
        }

        [Fact]
        public void InfectionsFillBothTablesOfTheHygienePlan()
        {
            // The folder is made because the creator writes HygieneplanAnwenden-Orientierung.xhtml
            // into it.
            Directory.CreateDirectory(mySuite.ApplicationPath(@"Data\Procedures\Text"));
            KeepFiles(() =>
            {
                Assert.True(new ProcedureSpecialDocumentFilesCreator(SuiteFixture.CreateController(null, "Test")).Create());

                // The expected rows are derived from the shipped Infections.xml, not from a fixed
                // list, so the test follows the data.
                XElement[] aInfections = XElement.Load(mySuite.ApplicationPath(@"Data\Supplements\Infections.xml")).Elements("Infection").ToArray();
                XElement aPlan = XElement.Load(mySuite.ApplicationPath(@"Data\Procedures\Text\HygieneplanAnwenden-Orientierung.xhtml"));
                // The tables are taken in document order. After Skip(2) drops the two heading
                // rows, i % 2 == 0 keeps the first row of each pair; rows [A, a, B, b] give A, B.
                XElement[] aTables = aPlan.Descendants(Xhtml + "table").ToArray();

                // A layout row and a data row per infection: by name in the first table, by pathogen in the second.
                Assert.Equal(aInfections.Select(aItem => aItem.Element("Name").Value).OrderBy(aName => aName),
                    aTables[0].Elements(Xhtml + "tr").Skip(2).Where((aRow, i) => i % 2 == 0).Select(aRow => aRow.Elements(Xhtml + "td").First().Value));
                // In the second table, the name is the last cell of each kept row, and the rows
                // are ordered by Definition/Pathogen instead of by name.
                Assert.Equal(aInfections.OrderBy(aItem => aItem.Element("Definition").Element("Pathogen").Value).Select(aItem => aItem.Element("Name").Value),
                    aTables[1].Elements(Xhtml + "tr").Skip(2).Where((aRow, i) => i % 2 == 0).Select(aRow => aRow.Elements(Xhtml + "td").Last().Value));
                // A "Patient:" label must appear once for each infection that has a
                // ProtectiveAction/Patient element, and nowhere else.
                Assert.Equal(aInfections.Count(aItem => aItem.Element("ProtectiveAction").Element("Patient") != null),
                    aTables[0].Descendants(Xhtml + "span").Count(aSpan => aSpan.Value == "Patient:"));
                // Only the first infection in file order is checked. Its name link must point into
                // the infections supplement list by name.
                Assert.Equal("Information.List.Supplement-Infections::" + aInfections[0].Element("Name").Value,
                    aTables[0].Descendants(Xhtml + "a").Single(aLink => aLink.Value == aInfections[0].Element("Name").Value).Attribute("href").Value);
            }, @"Data\Procedures\Text\HygieneplanAnwenden-Orientierung.xhtml");
        }

        /// <summary>
        /// Indexing a news cutting page yields an entry keyed by its file name, with the page title
        /// and the source.
        /// </summary>
        [Fact]
        public void NewsCuttingsAreIndexedWithTitleAndSource()
        {
            KeepFiles(() =>
            {
                // The "Quelle: " text is expected to be stripped, leaving Source "Testblatt".
                WriteXhtml(@"Data\NewsCuttings\Text\Zeitung--Testunfall.xhtml", "Unfall auf der Teststraße", "<p><span>Quelle: Testblatt</span></p>");

                Assert.True(new NewsCuttingTitlesDataFileCreator(SuiteFixture.CreateController(null, "Test")).Create());

                // Reference holds the bare file name, without a folder; Single fails if the
                // cutting is indexed twice.
                XElement aCutting = XElement.Load(mySuite.ApplicationPath(@"Data\NewsCuttings\NewsCuttings.xml")).Elements("NewsCutting").Single(aItem => aItem.Attribute("Reference").Value == "Zeitung--Testunfall.xhtml");
                Assert.Equal("Unfall auf der Teststraße", aCutting.Attribute("Title").Value);
                Assert.Equal("Testblatt", aCutting.Attribute("Source").Value);
            }, @"Data\NewsCuttings\Text\Zeitung--Testunfall.xhtml", @"Data\NewsCuttings\NewsCuttings.xml");
        }

        /// <summary>
        /// The Developement run gives every listed procedure a writing state and becomes the
        /// documents list. The Release run keeps only the finished procedure.
        /// </summary>
        [Fact]
        public void ProcedureListsCarryTheWritingStateAndTheScopeSetsTheDocumentsList()
        {
            KeepFiles(() =>
            {
                // The four procedures are one without a File, one whose file is missing, one with
                // a Category and a finished page, and one with a draft page.
                File.WriteAllText(mySuite.ApplicationPath(@"Data\Procedures\Procedures.xml"),
                    "<Procedures><Procedure Title='Ohne Datei' /><Procedure Title='Datei fehlt' File='Test-Fehlt' />" +
                    "<Procedure Title='Fertig' Category='Test' File='Test-Fertig' /><Procedure Title='Entwurf' File='Test-Entwurf' /></Procedures>");
                WriteXhtml(@"Data\Procedures\Text\Test-Fertig.xhtml", "Praxisanleitung: Fertig", "<p><span>Text</span></p>");
                // The page of three "xx" spans is the one expected as "in work" at the end of the
                // state list.
                WriteXhtml(@"Data\Procedures\Text\Test-Entwurf.xhtml", "Praxisanleitung: Entwurf", "<p><span>xx</span><span>xx</span><span>xx</span></p>");

                WithBackslashLinks(() =>
                {
                    Assert.True(new ProcedureTitlesDataFileCreator(SuiteFixture.CreateController(null, "Test")).Create("Developement"));
                    XElement aDevelopement = XElement.Load(mySuite.ApplicationPath(@"Data\Procedures\ProceduresDevelopement.xml"));
                    // The states follow list order: no file gives "created", a missing file
                    // "ready", the finished page "finished" and the draft page "in work".
                    Assert.Equal(new[] { "created", "ready", "finished", "in work" }, aDevelopement.Elements("Procedure").Select(aItem => aItem.Attribute("State").Value));
                    // After a Developement run, ProceduresDocuments.xml is identical to
                    // ProceduresDevelopement.xml.
                    Assert.Equal(aDevelopement.ToString(), XElement.Load(mySuite.ApplicationPath(@"Data\Procedures\ProceduresDocuments.xml")).ToString());

                    // The Release run still needs the links, so it runs inside them too.
                    Assert.True(new ProcedureTitlesDataFileCreator(SuiteFixture.CreateController(null, "Test")).Create("Release"));
                }, @"Data\Procedures\Text\Test-Fertig.xhtml", @"Data\Procedures\Text\Test-Entwurf.xhtml");
                // The Release run replaced the documents list, and Single shows that only the
                // finished procedure with a Category remains.
                XElement aRelease = XElement.Load(mySuite.ApplicationPath(@"Data\Procedures\ProceduresDocuments.xml"));
                XElement aReleased = aRelease.Elements("Procedure").Single();
                Assert.Equal("Praxisanleitung: Fertig", aReleased.Attribute("DisplayTitle").Value);
                Assert.Equal("released", aReleased.Attribute("State").Value);
                // The released entry carries the full page title, the state "released" and
                // IllustrationStatus "NotApplicable".
                Assert.Equal("NotApplicable", aReleased.Attribute("IllustrationStatus").Value);
            }, @"Data\Procedures\Procedures.xml", @"Data\Procedures\Text\Test-Fertig.xhtml", @"Data\Procedures\Text\Test-Entwurf.xhtml",
               @"Data\Procedures\ProceduresDevelopement.xml", @"Data\Procedures\ProceduresRelease.xml", @"Data\Procedures\ProceduresDocuments.xml");
        }

        [Fact]
        public void ACancelledProcedureListsRunLeavesTheDocumentsList()
        {
            KeepFiles(() =>
            {
                // A procedure without its title fails both lists; the list of an earlier run stays behind.
                File.WriteAllText(mySuite.ApplicationPath(@"Data\Procedures\Procedures.xml"), "<Procedures><Procedure File='Test-Ohne-Titel' /></Procedures>");
                // An earlier documents list is seeded so that the check below can see whether the
                // failed run touched it.
                File.WriteAllText(mySuite.ApplicationPath(@"Data\Procedures\ProceduresDocuments.xml"), "<Procedures />");

                Assert.False(new ProcedureTitlesDataFileCreator(SuiteFixture.CreateController(null, "Test")).Create("Developement"));

                // Compared as text, not reparsed, so even a rewrite with the same content but
                // different formatting would fail.
                Assert.Equal("<Procedures />", File.ReadAllText(mySuite.ApplicationPath(@"Data\Procedures\ProceduresDocuments.xml")));
            }, @"Data\Procedures\Procedures.xml", @"Data\Procedures\ProceduresDevelopement.xml", @"Data\Procedures\ProceduresRelease.xml", @"Data\Procedures\ProceduresDocuments.xml");
        }

        [Fact]
        public void TheProcedureListsRunRefreshesTheProcedureProvider()
        {
            // Precondition: the provider must not hold "Neu" yet; otherwise the final check could
            // not show a refresh.
            Assert.DoesNotContain(ProcedureProvider.Instance.ProcedureTitles, aTitle => aTitle.Value == "Neu");
            KeepFiles(() =>
            {
                File.WriteAllText(mySuite.ApplicationPath(@"Data\Procedures\Procedures.xml"), "<Procedures><Procedure Title='Neu' /></Procedures>");

                Assert.True(new ProcedureTitlesDataFileCreator(SuiteFixture.CreateController(null, "Test")).Create("Developement"));

                // Exactly one title is expected, so the provider reloaded from the new list
                // instead of adding to what it held.
                Assert.Equal(new[] { "Neu" }, ProcedureProvider.Instance.ProcedureTitles.Select(aTitle => aTitle.Value));
            }, @"Data\Procedures\Procedures.xml", @"Data\Procedures\ProceduresDevelopement.xml", @"Data\Procedures\ProceduresRelease.xml", @"Data\Procedures\ProceduresDocuments.xml");
            // The shipped lists are back: the provider reads them again on its next use.
            ProcedureProvider.Instance.DataUpToDate = false;
        }

        [Fact]
        public void TheStudyIconsRunRemovesTheTemplatesOfFormerStudies()
        {
            // A study template left in the templates folder, which the run is expected to delete.
            string aFormerTemplate = SuitePath(@"Sf-Pictures\Icons\Templates\Fallbeispiel-Geloescht.png");
            DrawPng(aFormerTemplate);

            // Under Mono the run stops at the first drawing (WPF), after the old templates are gone.
            KeepFiles(() => new StudyIconsCreator(SuiteFixture.CreateController(null, "Test")).Create(), @"Data\Images\Icons.xml");

            // Create's result is not asserted; the test checks only that the old template is gone.
            Assert.False(File.Exists(aFormerTemplate));
        }

        [Fact]
        public void AFailingTemplateCancelsTheRunAndTheStatusReportSaysFailed()
        {
            // A file named .png but holding text, so loading it as an image fails.
            string aBrokenTemplate = SuitePath(@"Sf-Pictures\Icons\Templates\Applikation-Kaputt.png");
            Directory.CreateDirectory(Path.GetDirectoryName(aBrokenTemplate));
            File.WriteAllText(aBrokenTemplate, "kein Bild");
            // The register text is captured before the run so that it can be compared afterwards.
            string aRegister = File.ReadAllText(mySuite.ApplicationPath(@"Data\Images\Icons.xml"));
            try
            {
                DataCreationController aController = SuiteFixture.CreateController(null, "Test");
                var aLines = new System.Collections.Generic.List<string>();
                // Collects the Text element of every progress report the creator posts through the
                // worker.
                aController.Worker.ProgressChanged += (aSender, theArguments) => aLines.Add(((CreatorProgressData)theArguments.UserState).ProgressInformation.Element("Text").Value);

                Assert.False(new ApplicationIconsCreator(aController).Create());
                // The failed creator sets Cancel on the worker's event arguments, and that is why
                // the status report below returns false.
                Assert.True(aController.WorkerEventArguments.Cancel);
                Assert.False(new ProductDataCreator(aController).CreateStatusReport(mySuite.ApplicationDirectoryPath));

                Assert.Contains("[Test] Create Application Icons - cancelled", aLines);
                // The report line's "1'D" form is expected exactly as it stands.
                Assert.Contains("[Test] - 1'D problematic actions found", aLines);
                Assert.Contains(aLines, aLine => aLine.StartsWith("[Test] - create application icon files failed:") && aLine.Contains("Applikation-Kaputt.png"));
                // The register is saved only after every template, so a failed run leaves it as it was.
                Assert.Equal(aRegister, File.ReadAllText(mySuite.ApplicationPath(@"Data\Images\Icons.xml")));
            }
            finally
            {
                // Deleted in finally so that later runs of the application icons creator don't
                // pick up the broken template.
                File.Delete(aBrokenTemplate);
            }

            // An icon size that can't be saved cancels the run the same way.
            string aBlockedTemplate = SuitePath(@"Sf-Pictures\Icons\Templates\Applikation-Blockiert.png");
            // A folder is created at the path of the 16x16 icon, so saving that icon file fails.
            string aBlockedIcon = SuitePath(@"Sf-Images\Data\Icons\Images\Applikation-Blockiert--016x016.png");
            DrawPng(aBlockedTemplate);
            Directory.CreateDirectory(aBlockedIcon);
            try
            {
                Assert.False(new ApplicationIconsCreator(SuiteFixture.CreateController(null, "Test")).Create());
                Assert.Equal(aRegister, File.ReadAllText(mySuite.ApplicationPath(@"Data\Images\Icons.xml")));
            }
            finally
            {
                File.Delete(aBlockedTemplate);
                // The blocking path is a folder, so it needs Directory.Delete; File.Delete would
                // not remove it.
                Directory.Delete(aBlockedIcon);
            }
        }

        [Fact]
        public void ARunWithTheLogItemsReportsEveryActionAndWritesItsLogBook()
        {
            // The two log items of the Produktdaten menu, as the window's run applies them: the full
            // log reports the normal actions too, debug writes the log book beside the program.
            DataCreationController aController = SuiteFixture.CreateController("Test", "Test");
            // Full log comes before debug, the same order the window's run applies them in.
            aController.SetFullLog();
            aController.SetDebug();
            var aLines = new System.Collections.Generic.List<string>();
            aController.Worker.ProgressChanged += (aSender, theArguments) => aLines.Add(((CreatorProgressData)theArguments.UserState).ProgressInformation.Element("Text").Value);
            // The log book is expected in the application folder.
            string aLogBookPath = mySuite.ApplicationPath("LogBook.txt");
            try
            {
                Assert.True(new EnvironmentCreator(aController).Create(mySuite.ApplicationDirectoryPath, SuitePath(@"Sf-Test\Protokoll")));
                Assert.True(new ProductDataCreator(aController).CreateStatusReport(PathProvider.Instance.ApplicationRootDirectoryPath));

                Assert.Contains("[Test] - request:", aLines);
                string[] aLogBook = File.ReadAllLines(aLogBookPath);
                // Only as many in-memory entries as the file has lines are compared, so entries
                // logged after the file was written don't matter.
                Assert.Equal(aController.LogBook.Logs.Take(aLogBook.Length), aLogBook);
                Assert.Contains("- request:", aLogBook);
                // The write entry is the last line in the file, so it is logged before the log
                // book is written.
                Assert.StartsWith("- write ", aLogBook.Last());
            }
            finally
            {
                // Deleted in finally so that the next run starts without a log book.
                File.Delete(aLogBookPath);
            }
        }

        /// <summary>
        /// Every stress factor of the provider data gets a 48x48 icon, drawn from the Placeholder
        /// template when it has none of its own, and the "Test" template gets one too.
        /// </summary>
        [Fact]
        public void StressFactorsWithoutTemplateGetPlaceholderIconsInTheRegister()
        {
            DrawPng(SuitePath(@"Sf-Pictures\Icons\Templates\Stressfaktor-Placeholder.png"));
            DrawPng(SuitePath(@"Sf-Pictures\Icons\Templates\Stressfaktor-Test.png"));
            Directory.CreateDirectory(SuitePath(@"Sf-Images\Data\Icons\Images"));

            KeepFiles(() =>
            {
                Assert.True(new StressFactorIconsCreator(SuiteFixture.CreateController(null, "Test")).Create());

                // Icon names are "Stressfaktor-" plus each factor's Id, taken from the provider,
                // not fixed here.
                string[] aIds = StressFactorsProvider.Instance.StressFactorsData.Elements("StressFactor").Select(aItem => "Stressfaktor-" + aItem.Attribute("Id").Value).ToArray();
                string[] aRegistered = XElement.Load(mySuite.ApplicationPath(@"Data\Images\Icons.xml")).Element("Stressfaktor").Elements("Icon").Select(aIcon => aIcon.Attribute("UniformIconIdentifier").Value).ToArray();
                foreach (string aId in aIds.Concat(new[] { "Stressfaktor-Test" }))
                {
                    // aId is the assertion message, so a failure names the factor whose icon is
                    // missing.
                    Assert.True(File.Exists(SuitePath(string.Format(@"Sf-Images\Data\Icons\Images\{0}--048x048.png", aId))), aId);
                    Assert.Contains(string.Format("Icon::{0}::048x048", aId), aRegistered);
                }
            }, @"Data\Images\Icons.xml");
        }

        [Fact]
        public void SanProgramTemplatesBecomeProgramsAndTimeTables()
        {
            // The shipped program templates, imports, plan and outputs all live in this one
            // folder.
            string aDirectoryPath = mySuite.ApplicationPath(@"Data\SanTraining\TimeTable");
            KeepFiles(() =>
            {
                Assert.True(new SanProgramsDataCreator(SuiteFixture.CreateController(null, "Test")).Create());

                XElement aTemplate = XElement.Load(Path.Combine(aDirectoryPath, "TemplateProgram--Sanitaetsausbildung.xml"));
                // The output file name comes from the template's TargetProgramFileName attribute,
                // not from the test.
                XElement aProgram = XElement.Load(Path.Combine(aDirectoryPath, aTemplate.Attribute("TargetProgramFileName").Value));
                // Each Import gives way to the root of the file it names.
                Assert.Equal(aTemplate.Elements("Import").Select(aImport => XElement.Load(Path.Combine(aDirectoryPath, aImport.Attribute("FileName").Value)).ToString()),
                    aProgram.Elements().Select(aItem => aItem.ToString()));

                // The time table is the training plan with the program as its last child.
                XElement aTimeTable = XElement.Load(Path.Combine(aDirectoryPath, aProgram.Attribute("TargetTimeTableFileName").Value));
                XElement aPlan = XElement.Load(Path.Combine(aDirectoryPath, "ErlangerModel-Ausbildungsplan.xml"));
                // A plan with 5 children must give a time table with 6.
                Assert.Equal(aPlan.Elements().Count() + 1, aTimeTable.Elements().Count());
                Assert.Equal(aProgram.ToString(), aTimeTable.Elements().Last().ToString());
            }, @"Data\SanTraining\TimeTable\Program--Sanitaetsausbildung.xml", @"Data\SanTraining\TimeTable\TimeTable--Sanitaetsausbildung.xml");
        }

        [Fact]
        public void ExaminationTemplateListsEveryTestItem()
        {
            // The folder is made because the creator writes Test--Template.xml into it.
            Directory.CreateDirectory(mySuite.ApplicationPath(@"Data\SanTraining\Tests"));
            KeepFiles(() =>
            {
                Assert.True(new ExaminationScriptTemplateCreator(SuiteFixture.CreateController(null, "Test")).Create());

                XElement aTemplate = XElement.Load(mySuite.ApplicationPath(@"Data\SanTraining\Tests\Test--Template.xml"));
                Assert.Equal("Template", aTemplate.Element("MetaData").Element("DisplayTitle").Value);
                // OrderBy sorts the provider's ids ascending, so the template must list each test
                // item id once and in that order.
                Assert.Equal(ExaminationProvider.Instance.TestItems.Select(aItem => aItem.Attribute("Id").Value).OrderBy(aId => aId),
                    aTemplate.Element("TestItemIds").Elements("TestItemId").Select(aItem => aItem.Value));
            }, @"Data\SanTraining\Tests\Test--Template.xml");
        }

        /// <summary>
        /// A page's citation and further reading entries land in their own lists and together in
        /// the reference list, each with a display title.
        /// </summary>
        [Fact]
        public void CitationsAndFurtherReadingOfAllDocumentsMakeTheReferenceLists()
        {
            KeepFiles(() =>
            {
                // Each data attribute holds fields separated by ';'. The third and fourth fields
                // are expected to form the display title, "Testanbieter: Seite A".
                WriteXhtml(@"Data\Documents\Text\Test-Quellen.xhtml", "Testdokument Quellen",
                    "<div data-citation='www;https://www.example.org/a;Testanbieter;Seite A;abgerufen 2026-12-01' />" +
                    "<div data-further-reading='www;https://www.example.org/b;Testanbieter;Seite B;abgerufen 2026-12-01' />");

                Assert.True(new ReferencesListDataFilesCreator(SuiteFixture.CreateController(null, "Test")).Create());

                // Loads the list of the given type and keeps only the entries whose SourceTitle is
                // the test page, so shipped entries are ignored.
                Func<string, string[]> aTitles = theType => XElement.Load(mySuite.ApplicationPath(string.Format(@"Data\Documents\References\{0}ListData.xml", theType)))
                    .Elements("Reference").Where(aItem => aItem.Descendants("SourceTitle").Any(aTitle => aTitle.Value == "Testdokument Quellen")).Select(aItem => aItem.Element("DisplayTitle").Value).ToArray();
                Assert.Equal(new[] { "Testanbieter: Seite A" }, aTitles("Citation"));
                Assert.Equal(new[] { "Testanbieter: Seite B" }, aTitles("FurtherReading"));
                // The combined list holds both entries, with the citation before the further
                // reading.
                Assert.Equal(new[] { "Testanbieter: Seite A", "Testanbieter: Seite B" }, aTitles("Reference"));
            }, @"Data\Documents\Text\Test-Quellen.xhtml", @"Data\Documents\References\CitationListData.xml",
               @"Data\Documents\References\FurtherReadingListData.xml", @"Data\Documents\References\ReferenceListData.xml");
        }
    }
}
