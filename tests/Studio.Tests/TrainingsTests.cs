/*
 * Checks how the training and exercise providers list the shipped Data-Pool and Archive files, and
 * how they list faulty files and temporary user folders. It also checks how sequence checks mark
 * faults and what the tables of content, remarks and generated documents hold. The constructor
 * puts the shared providers into a known state before each test: the record catalogue is loaded
 * first, then trainings and exercises are reloaded. Tests that add files or folders remove them in
 * finally blocks, and most of them reload the affected provider there. Compositions are saved
 * through SaveAsTheTabDoes, and their user folders are reached through the fixture's
 * backslash-named links.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// The trainings and exercises of the shipped Data-Pool and Archive, their lists,
    /// sequence checks, tables of content and remarks, as the StudioWindow reads them.
    /// </summary>
    [Collection("Suite")]
    public class TrainingsTests
    {
        /// <summary>
        /// Resolved through myFixture.ApplicationPath before use; the training read from here is
        /// the same shipped one the first test finds in the list.
        /// </summary>
        private const string TrainingFilePath = @"Data-Pool\Trainings\Grundlagen-Sanitaetsdienst\Fallsammlung--Grundlagen-Sanitaetsdienst.xml";
        private const string ExerciseFilePath = @"Data-Pool\Übungen\Radtour\Fallsammlung--Radtour.xml";

        /// <summary>
        /// Shared by the Suite collection; gives application paths and creates the links for
        /// backslash-named folders.
        /// </summary>
        private readonly SuiteFixture myFixture;

        /// <summary>
        /// libc rmdir removes only an empty directory and takes its argument as one path, so a
        /// backslash is an ordinary character in the name.
        /// </summary>
        [DllImport("libc")]
        private static extern int rmdir(string thePath);

        /// <summary>
        /// xUnit builds a new instance for each test, so links are checked and the providers
        /// reloaded before every test; links already present are left as they are.
        /// </summary>
        public TrainingsTests(SuiteFixture theFixture)
        {
            myFixture = theFixture;
            // The providers name these folders relative to the current directory, with backslashes:
            // Mono reads such a path as one name, so each gets a link of that name, as on Windows.
            foreach (string aPath in new[] { @"Data-Pool\Trainings", @"Data-Pool\Übungen", @"Archive\Übungen" })
                if (!Directory.Exists(aPath))
                    theFixture.LinkWindowsNames(aPath);
            // As the window does: the catalogues first, then the providers add their case studies.
            MedicalRecordProvider.Instance.LoadData();
            TrainingsProvider.Instance.ReloadData();
            ExercisesProvider.Instance.ReloadData();
        }

        [Fact]
        public void PoolTrainingAndExerciseAreListedWithTheirCaseStudiesAndSequences()
        {
            // Single fails if the title is missing or listed twice, so this also checks that the
            // shipped training is listed exactly once.
            XElement aTrainingItem = TrainingsListProvider.TitleItems.Single(aItem => aItem.Element("Title").Value == "Grundlagen Sanitätsdienst");
            Assert.Equal("Plum", aTrainingItem.Element("ForegroundColor").Value);
            Assert.Equal("Visible", aTrainingItem.Element("InformationFileVisibility").Value);
            Assert.Null(aTrainingItem.Element("Error"));
            // The shipped data brings no user trainings; this holds only while no user folder with
            // trainings is present.
            Assert.Empty(TrainingsListProvider.UserTitleItems);
            // The case study named by the training's sequence is expected in the catalogue marked
            // as coming from the pool.
            Assert.Equal("Pool", MedicalRecordProvider.Instance.GetStudy("Sturz von der Leiter").Attribute("Origin").Value);

            // The sequence list is built from the file path the list item carries; the shipped
            // training is expected to hold exactly one sequence, of Type Study.
            XElement aSequenceItem = new TrainingSequenceListProvider(new Training(aTrainingItem.Element("DataFilePath").Value)).TitleItems.Single();
            Assert.Equal("Study", aSequenceItem.Attribute("Type").Value);
            // The display title joins the story book and the location with " / ".
            Assert.Equal("Sturz von der Leiter / allgemein", aSequenceItem.Element("DisplayTitle").Value);

            XElement anExerciseItem = ExercisesListProvider.TitleItems.Single(aItem => aItem.Element("Title").Value == "Radtour");
            Assert.Equal("Plum", anExerciseItem.Element("ForegroundColor").Value);
            Assert.Null(anExerciseItem.Element("Error"));
            Assert.Equal("Pool", MedicalRecordProvider.Instance.GetStudy("Sturz bei der Radtour").Attribute("Origin").Value);

            // The shipped exercise's one sequence is expected with Type Actor rather than Study.
            XElement anActorItem = new ExerciseSequenceListProvider(new Exercise(anExerciseItem.Element("DataFilePath").Value)).TitleItems.Single();
            Assert.Equal("Actor", anActorItem.Attribute("Type").Value);
        }

        [Fact]
        public void FaultyFilesAreListedAsErrorsAndMissingFoldersAreSkipped()
        {
            // A fresh folder under the temp path, named by a GUID without hyphens, keeps the
            // faulty files away from the folders the reloads scan, so only the explicit Load calls
            // below add them.
            string aDirectoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(aDirectoryPath);
            // The training sequence lacks its Location, the exercise sequence has the wrong Type.
            File.WriteAllText(Path.Combine(aDirectoryPath, "Fallsammlung--Training.xml"), "<Training><Title>T</Title><Sequences><Sequence Type=\"Study\"><StoryBook>Sturz von der Leiter</StoryBook></Sequence></Sequences></Training>");
            File.WriteAllText(Path.Combine(aDirectoryPath, "Fallsammlung--Uebung.xml"), "<Exercise><Title>U</Title><Sequences><Sequence Type=\"Study\"><StoryBook>Sturz von der Leiter</StoryBook></Sequence></Sequences></Exercise>");
            // A user folder holding only case studies, as the study editor leaves it.
            bool aUserFolderExists = Directory.Exists(myFixture.ApplicationPath("Data-User"));
            // CreateDirectory also creates Data-User when it is absent; the flag read above
            // decides whether finally deletes Data-User again.
            Directory.CreateDirectory(myFixture.ApplicationPath(@"Data-User\Fallbeispiele"));
            try
            {
                // Reloading with a user folder that has no Trainings or Übungen subfolder must not
                // fail; those missing folders are skipped.
                TrainingsProvider.Instance.ReloadData();
                ExercisesProvider.Instance.ReloadData();
                // Loading a single file adds its item to the list next to the pool items.
                TrainingsProvider.Instance.LoadTrainingFileData(Path.Combine(aDirectoryPath, "Fallsammlung--Training.xml"));
                ExercisesProvider.Instance.LoadExerciseFileData(Path.Combine(aDirectoryPath, "Fallsammlung--Uebung.xml"));

                // Each faulty file must give exactly one item, found by its file name.
                foreach (XElement aItem in new[] { TrainingsListProvider.TitleItems.Single(aItem => aItem.Element("DataFileName").Value == "Fallsammlung--Training.xml"),
                                                   ExercisesListProvider.TitleItems.Single(aItem => aItem.Element("DataFileName").Value == "Fallsammlung--Uebung.xml") })
                {
                    // A faulty file is still listed, but greyed and struck through, with no Origin
                    // and with a tooltip that names the file.
                    Assert.NotNull(aItem.Element("Error"));
                    Assert.Equal("Silver", aItem.Element("ForegroundColor").Value);
                    Assert.Equal("Strikethrough", aItem.Element("TextDecorations").Value);
                    Assert.Null(aItem.Element("Origin"));
                    Assert.StartsWith("Datei '", aItem.Element("ToolTip").Value);
                }
            }
            finally
            {
                // Data-User is deleted only if this test created it, so a user folder that was
                // already there keeps its content.
                if (!aUserFolderExists) Directory.Delete(myFixture.ApplicationPath("Data-User"), true);
                Directory.Delete(aDirectoryPath, true);
                // Reloading after the temp folder is gone returns both lists to the shipped data
                // for the tests that follow.
                TrainingsProvider.Instance.ReloadData();
                ExercisesProvider.Instance.ReloadData();
            }
        }

        [Fact]
        public void SequenceChecksReportAWrongStudyAndAWrongLaterality()
        {
            Training aTraining = new Training(myFixture.ApplicationPath(TrainingFilePath));
            // The third argument is the laterality under test, and the fourth is an optional list,
            // null here.
            XElement aWrongStudy = Training.CreateScene("Unbekanntes Fallbeispiel", "allgemein", null, null);
            XElement aWrongLaterality = Training.CreateScene("Sturz von der Leiter", "allgemein", "mitte", null);
            // The shipped sequence passes, so the two failures below come only from the unknown
            // study name and from 'mitte'.
            Assert.True(Study.IsSequenceApplicable(aTraining.GetSequence(0)));
            Assert.False(Study.IsSequenceApplicable(aWrongStudy));
            Assert.False(Study.IsSequenceApplicable(aWrongLaterality));

            // CheckSequence writes its findings into the sequence element itself, as a Status
            // attribute and an Errors list.
            Study.CheckSequence(aWrongStudy);
            Study.CheckSequence(aWrongLaterality);
            Assert.Equal("Error", aWrongStudy.Attribute("Status").Value);
            Assert.Contains("Unbekanntes Fallbeispiel", aWrongStudy.Element("Errors").Element("Error").Value);
            // Single: the wrong laterality yields exactly one error, so the known study and
            // location raise none.
            Assert.Contains("'mitte'", aWrongLaterality.Element("Errors").Elements("Error").Single().Value);

            // Appended after the shipped sequence, so Last picks it out of the list.
            aTraining.AddSequence(aWrongLaterality);
            XElement anErrorItem = new TrainingSequenceListProvider(aTraining).TitleItems.Last();
            Assert.Equal("Error", anErrorItem.Attribute("Type").Value);
            Assert.Equal("Silver", anErrorItem.Element("ForegroundColor").Value);
            Assert.StartsWith("Szene ist fehlerhaft", anErrorItem.Element("ToolTip").Value);

            // An exercise actor has no Location of its own: its faults are reported all the same.
            Exercise anExercise = new Exercise(myFixture.ApplicationPath(ExerciseFilePath));
            // Index 1 is this new actor, after the exercise's one shipped sequence; its
            // description's Fehlerreport section must carry the laterality error.
            anExercise.AddSequence(Exercise.CreateActor("Sturz bei der Radtour", null, "mitte", null));
            Assert.Contains("'mitte'", anExercise.CreateActorSequenceDescription(1).Elements("Section").Single(aSection => aSection.Attribute("Title").Value == "Fehlerreport").Value);
            Assert.Equal("Error", new ExerciseSequenceListProvider(anExercise).TitleItems.Last().Attribute("Type").Value);

            // A sequence without its Type is listed as faulty too.
            XElement anUntyped = new XElement("Sequence", new XElement("StoryBook", "Sturz von der Leiter"));
            // Assigning Sequences replaces the whole list, so Single below sees only the untyped
            // element; both compositions share the same element.
            aTraining.Sequences = new[] { anUntyped };
            anExercise.Sequences = new[] { anUntyped };
            Assert.Equal("Error", new TrainingSequenceListProvider(aTraining).TitleItems.Single().Attribute("Type").Value);
            Assert.Equal("Error", new ExerciseSequenceListProvider(anExercise).TitleItems.Single().Attribute("Type").Value);
        }

        [Fact]
        public void ASequenceAtALocationItsStudyLacksIsNotApplicable()
        {
            // The study and 'allgemein' pass in the tests above, so only the Radweg location makes
            // this sequence fail.
            Assert.False(Study.IsSequenceApplicable(Training.CreateScene("Sturz von der Leiter", "Radweg", null, null)));
        }

        [Fact]
        public void TableOfContentKeepsSequenceNumbersAndRemarksFillTheirSection()
        {
            Training aTraining = new Training(myFixture.ApplicationPath(TrainingFilePath));
            XElement anUnknown = Training.CreateScene("Unbekanntes Fallbeispiel", "allgemein", null, null);
            aTraining.Sequences = new[] { anUnknown, aTraining.GetSequence(0) };
            // The unknown study in first place is left out of the contents, yet the remaining
            // entry keeps number 2 from its place in the list.
            Assert.Equal("Sequenz 2: Sturz von der Leiter / allgemein", aTraining.GetTableOfContent("Scripts").Elements("TableOfContentEntry").Single().Value);
            // The key chooses the document kind: trainings answer to Scripts, exercises to Script,
            // and the other key throws instead of giving an empty list.
            Assert.Throws<ArgumentOutOfRangeException>(() => aTraining.GetTableOfContent("Script"));
            Assert.EndsWith("Hinweise.xhtml", aTraining.GetRemarksInformation().Element("InformationFilePath").Value);

            Exercise anExercise = new Exercise(myFixture.ApplicationPath(ExerciseFilePath));
            // Exercise entries are numbered as "Mime n" followed by the actor's study name.
            Assert.Equal("Mime 1: Sturz bei der Radtour", anExercise.GetTableOfContent("Script").Elements("TableOfContentEntry").Single().Value);

            // Without applicable sequences the documents hold no case studies, only title, contents
            // and remarks: scripts take the remarks in, exercise data pages drop their place.
            string aQualificationTitle = QualificationProvider.Instance.GetQualificationTitle("San");
            // With only the unknown sequence left, no named Section may appear, because case study
            // content comes only as named Sections.
            aTraining.Sequences = new[] { anUnknown };
            XElement aTrainingScripts = MedicalTrainingRecordXamlEngine.GetTrainingScriptsXamlXElement(aTraining, aQualificationTitle);
            Assert.DoesNotContain(aTrainingScripts.Descendants(XamlEngine.WpfNamespace + "Section"), aSection => aSection.Attribute("Name") != null);
            // This text is expected to come from the remarks, which the scripts take in.
            Assert.Contains("Dauer: etwa 45 Minuten", aTrainingScripts.Value);

            anExercise.Sequences = new[] { anUnknown };
            Assert.Contains("von der Begleitung gerufen", MedicalExerciseRecordXamlEngine.GetExerciseScriptsXamlXElement(anExercise, aQualificationTitle).Value);
            // Unlike the scripts, the exercise data pages must not mention the remarks at all.
            XElement anExerciseDataPages = MedicalExerciseRecordXamlEngine.GetExerciseDataPagesXamlXElement(anExercise);
            Assert.DoesNotContain(anExerciseDataPages.Descendants(XamlEngine.WpfNamespace + "Section"), aSection => aSection.Attribute("Name") != null);
            Assert.DoesNotContain("Hinweise", anExerciseDataPages.Value);
        }

        [Fact]
        public void ExerciseScriptShowsTheActorLocationByItsDisplayTitleWithoutLocationLink()
        {
            // The exercise factory gives the actor's Scene/Location the exercise's display title,
            // which names no location of Notfallorte.xml; the study's own location stays a link.
            XElement aRecord = XElement.Parse(
                "<Exercise><ExerciseSpecification><ExerciseTitle>Radtour</ExerciseTitle><ExerciseType>Drehbuch</ExerciseType></ExerciseSpecification>" +
                "<MedicalRecords><MedicalRecord Class='Drehbuch'><SequenceSpecification><Location Title='Notfallort'><Statement Reference='Location::Radweg'>Radweg</Statement></Location></SequenceSpecification>" +
                "<Scene><Location Title='Radweg am Stadtpark (am Wegrand)'><Message>Ein Schüler sitzt am Wegrand.</Message></Location></Scene></MedicalRecord></MedicalRecords></Exercise>");

            // The record is written by hand in the shape the factory gives it, so only the
            // transform is under test.
            XElement aDocument = XElement.Parse(DocumentTransformer.GetExerciseXamlStringWriter(aRecord).ToString());

            // Exactly one Tag in the whole document: the specification's link to Radweg, and none
            // for the scene's location.
            Assert.Equal(new[] { "Location::Radweg" }, aDocument.Descendants().Attributes("Tag").Select(aTag => aTag.Value));
            Assert.Contains("Notfallort: Radweg am Stadtpark (am Wegrand)", aDocument.Value);
            Assert.Contains("Ein Schüler sitzt am Wegrand.", aDocument.Value);
        }

        /// <summary>
        /// Saves a composition as the Trainings and Übungen tabs do: &lt;root&gt;\&lt;Name&gt;\Fallsammlung--&lt;Name&gt;.xml.
        /// </summary>
        private static void SaveAsTheTabDoes(Screenplay theScreenplay, Action<XDocument> theWriteDocument, string theUserRootDirectoryPath)
        {
            string aName = NameGenerator.GetName(theScreenplay.Title);
            // Folder and file take the same generated name; string.Format with a backslash keeps
            // the name form the providers and the fixture's links use.
            Directory.CreateDirectory(string.Format("{0}\\{1}", theUserRootDirectoryPath, aName));
            XDocument aDocument = theScreenplay.CreateDocument();
            // The callback fills the document between creation and saving, so a training and an
            // exercise each write their own content.
            theWriteDocument(aDocument);
            theScreenplay.SaveDocument(aDocument, string.Format("{0}\\{1}\\Fallsammlung--{1}.xml", theUserRootDirectoryPath, aName));
        }

        [Fact]
        public void ComposedTrainingIsSavedListedAndReopened()
        {
            // As the Trainings tab composes and saves it, from two shipped case studies of the
            // Fallbeispiele selection, into a fresh user folder (no case studies of its own yet).
            string aUserDirectoryPath = myFixture.ApplicationPath("Data-User");
            // Starting without Data-User makes the saved training the only user item, which Single
            // below relies on.
            if (Directory.Exists(aUserDirectoryPath)) Directory.Delete(aUserDirectoryPath, true);
            Training aTraining = new Training { Title = "Stürze im Alltag", Creator = "Test" };
            aTraining.AddSequence(Training.CreateScene("Sturz von der Leiter", "allgemein", "links", null));
            aTraining.AddSequence(Training.CreateScene("Sturz vom Fahrrad", "Radweg", "rechts", new[] { "Regen" }));
            // Swapping indices 0 and 1 puts Sturz vom Fahrrad first, which the reopened table of
            // content expects as Sequenz 1.
            aTraining.ToggleSequences(0, 1);
            // A faulty sequence, its description listed as the tab lists it, is saved as composed.
            aTraining.AddSequence(Training.CreateScene("Sturz von der Leiter", "allgemein", "mitte", null));
            // A copy taken before saving, so DeepEquals below can show the faulty sequence was
            // written and read back unchanged.
            XElement aFaultySequence = new XElement(aTraining.GetSequence(2));
            Assert.Contains("'mitte'", aTraining.CreateSceneSequenceDescription(2).Value);
            SaveAsTheTabDoes(aTraining, aTraining.WriteDocument, TrainingsProvider.Instance.UserTrainingsDataRootDirectoryPath);
            // The finally inside the using runs first and deletes the user folder, then the link
            // is disposed.
            using (myFixture.LinkWindowsNames(@"Data-User\Trainings"))
                try
                {
                    // Lists the saved file first; the full reload below then repeats the order of
                    // a fresh start.
                    TrainingsProvider.Instance.ReloadUserData();
                    // The next start: the catalogues first, then the trainings.
                    MedicalRecordProvider.Instance.ReloadData();
                    TrainingsProvider.Instance.ReloadData();

                    XElement anItem = TrainingsListProvider.UserTitleItems.Single();
                    Assert.Null(anItem.Element("Error"));
                    // Its Drehbuch lists both sequences (the case studies themselves draw the body figure through WPF).
                    Training aReopened = new Training(anItem.Element("DataFilePath").Value);
                    // Only two entries: the faulty third sequence gets no entry in the contents.
                    Assert.Equal(new[] { "Sequenz 1: Sturz vom Fahrrad / Radweg", "Sequenz 2: Sturz von der Leiter / allgemein" },
                                 aReopened.GetTableOfContent("Scripts").Elements().Select(anEntry => anEntry.Value));
                    XElement aDescription = XElement.Parse(DocumentTransformer.GetSequenceDescriptionXamlStringWriter(aReopened.CreateSceneSequenceDescription(0)).ToString());
                    // The first Span is the description's heading, numbered from 1 for index 0.
                    Assert.Equal("Sequenz 1: Sturz vom Fahrrad", aDescription.Descendants(XamlEngine.WpfNamespace + "Span").First().Value);
                    Assert.Contains("Regen", aDescription.Value);
                    Assert.True(XNode.DeepEquals(aFaultySequence, aReopened.GetSequence(2)));
                }
                finally
                {
                    Directory.Delete(aUserDirectoryPath, true);
                    TrainingsProvider.Instance.ReloadData();
                }
        }

        [Fact]
        public void ComposedExerciseIsSavedListedAndReopened()
        {
            // As the Übungen tab composes and saves it: the scene at the selection's location, two actors.
            Exercise anExercise = new Exercise { Title = "Unfälle am Radweg" };
            // The scene's location Id and display title are set once on the exercise, not for each
            // actor.
            anExercise.SetLocationSceneAttribute("Id", "Radweg");
            anExercise.SetLocationSceneAttribute("DisplayTitle", "Radweg am See");
            anExercise.AddSequence(Exercise.CreateActor("Sturz vom Fahrrad", null, "links", null));
            // The second actor carries its own LocationPatient message, which is read back after
            // reopening.
            anExercise.AddSequence(Exercise.CreateActor("Sturz bei der Radtour", new XElement("LocationPatient", new XElement("Message", "Ein Kind sitzt im Gras.")), "rechts", new[] { "Regen" }));
            SaveAsTheTabDoes(anExercise, anExercise.WriteDocument, ExercisesProvider.Instance.UserExercisesDataRootDirectoryPath);
            using (myFixture.LinkWindowsNames(@"Data-User\Übungen"))
                try
                {
                    ExercisesProvider.Instance.ReloadUserData();

                    XElement anItem = ExercisesListProvider.UserTitleItems.Single();
                    Assert.Null(anItem.Element("Error"));
                    Exercise aReopened = new Exercise(anItem.Element("DataFilePath").Value);
                    Assert.Equal(new[] { "Mime 1: Sturz vom Fahrrad", "Mime 2: Sturz bei der Radtour" },
                                 aReopened.GetTableOfContent("Script").Elements().Select(anEntry => anEntry.Value));
                    // Index 1 is the second actor; its message is returned with a line break after
                    // it.
                    Assert.Equal("Ein Kind sitzt im Gras." + Environment.NewLine, aReopened.CreateActorLocationPatient(1));
                }
                finally
                {
                    // Only Übungen is deleted here, so any other Data-User content stays in place.
                    Directory.Delete(myFixture.ApplicationPath(@"Data-User\Übungen"), true);
                    ExercisesProvider.Instance.ReloadData();
                }
        }

        [Fact]
        public void ArchivePoolAndUsedItems()
        {
            // The pool item lists its files by name in this order: the case study first, then the
            // collection.
            Assert.Equal(new[] { "Fallbeispiel--Sturz-von-der-Leiter.xml", "Fallsammlung--Grundlagen-Sanitaetsdienst.xml" },
                         new TrainingsArchiveListProvider().PoolItems.Single(aItem => aItem.Attribute("Name").Value == "Grundlagen-Sanitaetsdienst").Elements("File").Select(aFile => aFile.Attribute("Name").Value));
            // Nothing is in the data archive yet, so no item counts as used.
            Assert.Empty(new TrainingsArchiveListProvider().UsedItems);
            Assert.Single(new ExercisesArchiveListProvider().PoolItems, aItem => aItem.Attribute("Name").Value == "Radtour");
            Assert.Empty(new ExercisesArchiveListProvider().UsedItems);

            // A training or an exercise is used once it is in the data archive; the trainings pool
            // keeps listing it, the exercises pool does not.
            // Both are looked up relative to the current directory (one name under Mono, as above).
            Directory.CreateDirectory(@"Data-Archive\Trainings\Grundlagen-Sanitaetsdienst");
            Directory.CreateDirectory(@"Data-Archive\Übungen\Radtour");
            try
            {
                // A new provider is built once the folders exist, so it reads the archive again.
                TrainingsArchiveListProvider aTrainingsArchive = new TrainingsArchiveListProvider();
                Assert.Equal("Grundlagen-Sanitaetsdienst", aTrainingsArchive.UsedItems.Single().Attribute("Name").Value);
                Assert.Single(aTrainingsArchive.PoolItems);
                ExercisesArchiveListProvider anExercisesArchive = new ExercisesArchiveListProvider();
                Assert.Equal("Radtour", anExercisesArchive.UsedItems.Single().Attribute("Name").Value);
                Assert.Empty(anExercisesArchive.PoolItems);
            }
            finally
            {
                // Under Mono each path is one directory name, so rmdir removes exactly the empty
                // folder created above.
                rmdir(@"Data-Archive\Trainings\Grundlagen-Sanitaetsdienst");
                rmdir(@"Data-Archive\Übungen\Radtour");
            }
        }
    }
}
