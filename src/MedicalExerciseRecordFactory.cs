/*
 * Builds the XML exercise documents for four outputs (scripts, data pages, call sheets and
 * processings). Each is an "Exercise" element holding an "ExerciseSpecification" header and a
 * "MedicalRecords" list. Each public method creates the header, then walks the exercise's
 * sequences and keeps those that IsSequenceApplicable accepts. It turns each kept sequence into a
 * record through inherited methods and, except for data pages, a chain of in-place transforms that
 * rethrow failures as GarbeLor. Scripts and data pages then get an "ExerciseSummary" built from
 * the finished records, so the summary must run after every record is added. Scripts also have
 * their locations reworked before the summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Extends MedicalRecordFactory and inherits GetStudyScriptData, GetStudyDataPageData,
    /// TransformStudyScriptDataToCallSheetData, TransformStudyScriptDataToProcessingData and
    /// AddAbcdeActionsDonutsData, which supply and convert the per-sequence records. The class
    /// declares no fields, so every call works only on the elements and exercise it is given.
    /// </summary>
    public class MedicalExerciseRecordFactory : MedicalRecordFactory
    {
        /// <summary>
        /// Produces the script document: the header from GetExerciseScriptsRecord, one record per
        /// applicable sequence, then the location rework and the summary. A sequence without a
        /// StoryBook child throws a NullReferenceException here, outside any GarbeLor wrapping. If
        /// Sequences is null, MedicalRecords stays empty.
        /// </summary>
        public XElement GetExerciseScriptsData(Exercise theExercise, string theQualificationTitle)
        {
            XElement wTarget = GetExerciseScriptsRecord(theExercise, theQualificationTitle);
            XElement wSource = new XElement("MedicalRecords");

            // IsSequenceApplicable decides for each sequence element. A rejected sequence leaves
            // no record, so it does not count toward the "Akteur n" numbers in the summary.
            if (theExercise.Sequences != null)
                foreach (XElement wStudyScript in theExercise.Sequences)
                    if (theExercise.IsSequenceApplicable(wStudyScript))
                    {
                        string wStoryBookTitle = wStudyScript.Element("StoryBook").Value;
                        // Every sequence is requested with the fixed coverage title "allgemein".
                        // Besides the StoryBook, only laterality and stress factors vary per
                        // sequence.
                        string wCoverageTitle = "allgemein";
                        // A Laterality element on the sequence takes precedence. Without one, the
                        // provider's DefaultLaterality is used.
                        string wLaterality = wStudyScript.Element("Laterality") != null ? wStudyScript.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality;
                        string wQualificationTitle = theQualificationTitle;
                        // Collects the text of each StressFactor under StressFactors in document
                        // order. With no StressFactors element an empty array is passed, never
                        // null.
                        string[] wStressFactorStatements = wStudyScript.Element("StressFactors") != null ? wStudyScript.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[0];
                        var wStudyScriptData = GetStudyScriptData(wStoryBookTitle, wCoverageTitle, wQualificationTitle, wLaterality, wStressFactorStatements);
                        // The sequence's LocationPatient element, which may be null, feeds the
                        // rebuilt location. The transform edits the record in place and returns
                        // that same element.
                        wStudyScriptData = TransformStudyScriptDataToCallSheetActorData(wStudyScriptData, theExercise, wStudyScript.Element("LocationPatient"));
                        wSource.Add(wStudyScriptData);
                    }

            // The records list is attached before the location rework and the summary, because
            // both read the records through wTarget.
            wTarget.Add(wSource);

            // Must run before SetExerciseSummary so the summary sees the reworked locations. Only
            // the script output does this rework.
            ReformateLocationInformation(wTarget, theExercise);

            SetExerciseSummary(wTarget);

            return wTarget;
        }

        /// <summary>
        /// Data pages skip every transform. Each applicable sequence contributes
        /// GetStudyDataPageData's result unchanged, so this class removes no announcements or
        /// bystanders from them and runs no location rework. The header carries no qualification.
        /// </summary>
        public XElement GetExerciseDataPagesData(Exercise theExercise)
        {
            XElement wTarget = GetExerciseDataPagesRecord(theExercise);
            XElement wSource = new XElement("MedicalRecords");

            if (theExercise.Sequences != null)
                foreach (XElement wStudyScript in theExercise.Sequences)
                    if (theExercise.IsSequenceApplicable(wStudyScript))
                        wSource.Add(GetStudyDataPageData(wStudyScript.Element("StoryBook").Value));

            wTarget.Add(wSource);

            SetExerciseSummary(wTarget);

            return wTarget;
        }

        /// <summary>
        /// Call sheets run the same per-sequence steps as scripts, followed by
        /// TransformStudyScriptDataToCallSheetData. They get no location rework and no summary.
        /// </summary>
        public XElement GetExerciseCallSheetsData(Exercise theExercise, string theQualificationTitle)
        {
            XElement wTarget = GetExerciseCallSheetsRecord(theExercise, theQualificationTitle);
            XElement wSource = new XElement("MedicalRecords");

            if (theExercise.Sequences != null)
                foreach (XElement wStudyScript in theExercise.Sequences)
                    if (theExercise.IsSequenceApplicable(wStudyScript))
                    {
                        string wStoryBookTitle = wStudyScript.Element("StoryBook").Value;
                        string wCoverageTitle = "allgemein";
                        string wLaterality = wStudyScript.Element("Laterality") != null ? wStudyScript.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality;
                        string wQualificationTitle = theQualificationTitle;
                        string[] wStressFactorStatements = wStudyScript.Element("StressFactors") != null ? wStudyScript.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[0];
                        var wStudyScriptData = GetStudyScriptData(wStoryBookTitle, wCoverageTitle, wQualificationTitle, wLaterality, wStressFactorStatements);
                        wStudyScriptData = TransformStudyScriptDataToCallSheetActorData(wStudyScriptData, theExercise, wStudyScript.Element("LocationPatient"));
                        // The call sheet conversion receives a record that has already lost its
                        // announcements and bystanders and has a rebuilt location.
                        wStudyScriptData = TransformStudyScriptDataToCallSheetData(wStudyScriptData);
                        wSource.Add(wStudyScriptData);
                    }

            wTarget.Add(wSource);

            return wTarget;
        }

        /// <summary>
        /// Processings differ from call sheets in two ways. They use the processing actor
        /// transform, whose rebuilt location omits the scene, and they add two further inherited
        /// steps. Like call sheets, they get no summary.
        /// </summary>
        public XElement GetExerciseProcessingsData(Exercise theExercise, string theQualificationTitle)
        {
            XElement wTarget = GetExerciseProcessingsRecord(theExercise, theQualificationTitle);
            XElement wSource = new XElement("MedicalRecords");

            if (theExercise.Sequences != null)
                foreach (XElement wStudyScript in theExercise.Sequences)
                    if (theExercise.IsSequenceApplicable(wStudyScript))
                    {
                        string wStoryBookTitle = wStudyScript.Element("StoryBook").Value;
                        string wCoverageTitle = "allgemein";
                        string wLaterality = wStudyScript.Element("Laterality") != null ? wStudyScript.Element("Laterality").Value : MedicalRecordProvider.Instance.DefaultLaterality;
                        string wQualificationTitle = theQualificationTitle;
                        string[] wStressFactorStatements = wStudyScript.Element("StressFactors") != null ? wStudyScript.Element("StressFactors").Elements("StressFactor").Select(aStressFactor => aStressFactor.Value).ToArray() : new string[0];
                        var wStudyScriptData = GetStudyScriptData(wStoryBookTitle, wCoverageTitle, wQualificationTitle, wLaterality, wStressFactorStatements);
                        wStudyScriptData = TransformStudyScriptDataToProcessingActorData(wStudyScriptData, theExercise, wStudyScript.Element("LocationPatient"));
                        wStudyScriptData = TransformStudyScriptDataToProcessingData(wStudyScriptData);
                        wStudyScriptData = AddAbcdeActionsDonutsData(wStudyScriptData);
                        wSource.Add(wStudyScriptData);
                    }

            wTarget.Add(wSource);

            return wTarget;
        }

        /// <summary>
        /// Builds the script header. Remarks are added only when InformationFilePath is non-null.
        /// The scene location is appended later by CreateSceneLocation, once this header exists.
        /// </summary>
        private XElement GetExerciseScriptsRecord(Exercise theExercise, string theQualificationTitle)
        {
            var wTarget = new XElement("Exercise");

            var wExerciseSpecification = new XElement("ExerciseSpecification");
            wExerciseSpecification.Add(new XElement("ExerciseTitle", theExercise.Title));
            wExerciseSpecification.Add(new XElement("ExerciseType",
              new XAttribute("Code", "Script"),
              "Drehbuch"));
            wExerciseSpecification.Add(new XElement("ExerciseQualification", theQualificationTitle));
            // The table of content is requested with the same code as the "ExerciseType"
            // attribute. Both must stay "Script" for the coverage checks in SetExerciseSpecification1Coverage.
            wExerciseSpecification.Add(theExercise.GetTableOfContent("Script"));
            if (theExercise.InformationFilePath != null)
                wExerciseSpecification.Add(theExercise.GetRemarksInformation());

            wTarget.Add(wExerciseSpecification);

            return wTarget;
        }

        /// <summary>
        /// Same shape as the script header, but with code "DataPages" and no qualification element.
        /// Because the code is not "Script", data pages get only emergency coverage in
        /// Specification1Coverage.
        /// </summary>
        private XElement GetExerciseDataPagesRecord(Exercise theExercise)
        {
            var wTarget = new XElement("Exercise");

            var wExerciseSpecification = new XElement("ExerciseSpecification");
            wExerciseSpecification.Add(new XElement("ExerciseTitle", theExercise.Title));
            wExerciseSpecification.Add(new XElement("ExerciseType",
              new XAttribute("Code", "DataPages"),
              "Datenblätter"));
            wExerciseSpecification.Add(theExercise.GetTableOfContent("DataPages"));
            if (theExercise.InformationFilePath != null)
                wExerciseSpecification.Add(theExercise.GetRemarksInformation());

            wTarget.Add(wExerciseSpecification);

            return wTarget;
        }

        /// <summary>
        /// Call sheet header with code "CallSheets" and a qualification. Remarks are never added,
        /// even when InformationFilePath is set.
        /// </summary>
        private XElement GetExerciseCallSheetsRecord(Exercise theExercise, string theQualificationTitle)
        {
            var wTarget = new XElement("Exercise");

            var wExerciseSpecification = new XElement("ExerciseSpecification");
            wExerciseSpecification.Add(new XElement("ExerciseTitle", theExercise.Title));
            wExerciseSpecification.Add(new XElement("ExerciseType",
              new XAttribute("Code", "CallSheets"),
              "Mimendispositionen (Call Sheets)"));
            wExerciseSpecification.Add(new XElement("ExerciseQualification", theQualificationTitle));
            wExerciseSpecification.Add(theExercise.GetTableOfContent("CallSheets"));

            wTarget.Add(wExerciseSpecification);

            return wTarget;
        }

        /// <summary>
        /// Processing header, built like the call sheet header but with code "Processings". No
        /// remarks are added.
        /// </summary>
        private XElement GetExerciseProcessingsRecord(Exercise theExercise, string theQualificationTitle)
        {
            var wTarget = new XElement("Exercise");

            var wExerciseSpecification = new XElement("ExerciseSpecification");
            wExerciseSpecification.Add(new XElement("ExerciseTitle", theExercise.Title));
            wExerciseSpecification.Add(new XElement("ExerciseType",
              new XAttribute("Code", "Processings"),
              "Versorgungspläne (Processings)"));
            wExerciseSpecification.Add(new XElement("ExerciseQualification", theQualificationTitle));
            wExerciseSpecification.Add(theExercise.GetTableOfContent("Processings"));

            wTarget.Add(wExerciseSpecification);

            return wTarget;
        }

        /// <summary>
        /// Called only for scripts. The scene goes into the header first, then every Location
        /// directly under a Scene element anywhere in the record is reworked.
        /// </summary>
        private void ReformateLocationInformation(XElement theExerciseRecord, Exercise theExercise)
        {
            CreateSceneLocation(theExerciseRecord, theExercise);
            RecreateActorLocations(theExerciseRecord);
        }

        /// <summary>
        /// With a null LocationScene nothing is added. Otherwise the scene element's message file
        /// names are turned into full paths in place, and the element is then added to the header.
        /// </summary>
        private void CreateSceneLocation(XElement theExerciseRecord, Exercise theExercise)
        {
            if (theExercise.LocationScene == null) return;

            theExerciseRecord.Element("ExerciseSpecification").Add(RecreateLocationImageFilePaths(theExercise.LocationScene, theExercise.FilesDirectoryPath));
        }

        private void RecreateActorLocations(XElement theExerciseRecord)
        {
            // Descendants searches the whole exercise record, so this reaches the Scene of every
            // MedicalRecord. Location elements under other parents are left alone.
            foreach (XElement wActorLocation in from aLocation in theExerciseRecord.Descendants("Location") where aLocation.Parent.Name.ToString() == "Scene" select aLocation)
                RecreateActorLocation(wActorLocation);
        }

        /// <summary>
        /// Order matters: the title step and the message shift both read LocationPatient, which
        /// RemoveObsoleteInformation deletes last.
        /// </summary>
        private void RecreateActorLocation(XElement theActorLocation)
        {
            RecreateActorLocationTitle(theActorLocation);
            ShiftActorLocationMessages(theActorLocation);
            RemoveObsoleteInformation(theActorLocation);
        }

        /// <summary>
        /// Overwrites Title with prefix plus postfix. For example, DisplayTitle "Hall" and
        /// DisplayTitleAdding "floor" give "Hall (floor)". With neither attribute present the title
        /// becomes empty. A Location without a Title attribute throws here.
        /// </summary>
        private void RecreateActorLocationTitle(XElement theActorLocation)
        {
            theActorLocation.Attribute("Title").Value = String.Format("{0}{1}", RecreateActorLocationTitlePrefix(theActorLocation), RecreateActorLocationTitlePostFix(theActorLocation));
        }

        /// <summary>
        /// Returns the DisplayTitle attribute, or an empty string when it is absent.
        /// </summary>
        private string RecreateActorLocationTitlePrefix(XElement theActorLocation)
        {
            if (theActorLocation.Attribute("DisplayTitle") == null)
                return "";
            else
                return theActorLocation.Attribute("DisplayTitle").Value;
        }

        /// <summary>
        /// Returns an empty string unless LocationPatient exists and carries DisplayTitleAdding.
        /// </summary>
        private string RecreateActorLocationTitlePostFix(XElement theActorLocation)
        {
            if (theActorLocation.Element("LocationPatient") == null) return "";
            if (theActorLocation.Element("LocationPatient").Attribute("DisplayTitleAdding") == null) return "";

            // Only format index 1 is used, so the result is a space plus the adding in
            // parentheses, such as " (floor)". The current Title, passed as index 0, does not
            // appear.
            return String.Format(" ({1})", theActorLocation.Attribute("Title").Value, theActorLocation.Element("LocationPatient").Attribute("DisplayTitleAdding").Value);
        }

        private void ShiftActorLocationMessages(XElement theActorLocation)
        {
            // Locations without a LocationPatient keep their messages unchanged.
            if (theActorLocation.Element("LocationPatient") == null) return;

            // The messages are added to the actor location while they still belong to
            // "LocationPatient". LINQ to XML copies an element that already has a parent. The
            // removal in RemoveObsoleteInformation then drops the originals and leaves the copies on
            // the location.
            foreach (XElement wMessage in theActorLocation.Element("LocationPatient").Elements("Message"))
            {
                theActorLocation.Add(wMessage);
            }
        }

        /// <summary>
        /// Drops the LocationScene and LocationPatient children if present. After this, the patient
        /// messages survive only as the copies on the location itself.
        /// </summary>
        private void RemoveObsoleteInformation(XElement theActorLocation)
        {
            if (theActorLocation.Element("LocationScene") != null) theActorLocation.Element("LocationScene").Remove();
            if (theActorLocation.Element("LocationPatient") != null) theActorLocation.Element("LocationPatient").Remove();
        }

        /// <summary>
        /// Prepares a script record for script and call sheet output. It points the sequence
        /// location at the scene, strips announcements and bystanders, rebuilds Scene/Location from
        /// the scene and patient parts, and turns message file names into paths. Each step edits
        /// theMedicalRecord in place. Steps that already throw GarbeLor get wrapped a second time
        /// here.
        /// </summary>
        private XElement TransformStudyScriptDataToCallSheetActorData(XElement theMedicalRecord, Exercise theExercise, XElement thePatientLocation)
        {
            // Any failure in the steps below is rethrown as a GarbeLor, with the
            // original kept as the inner exception.
            try
            {
                // With a null LocationScene this step leaves the sequence location untouched.
                UpdateSequenceSpecification(theMedicalRecord, theExercise.LocationScene);
                RemoveAnnouncements(theMedicalRecord);
                RemoveNonPatientActors(theMedicalRecord);
                RecreateLocationData(theMedicalRecord, theExercise.LocationScene, thePatientLocation);
                // Runs last, so it also covers any Message elements that the location rebuild
                // placed in the record.
                RecreateLocationImageFilePaths(theMedicalRecord, theExercise.FilesDirectoryPath);

                return theMedicalRecord;
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Transform study script data to call sheet actor data failed.", ex);
            }
        }

        /// <summary>
        /// Processing counterpart of the call sheet actor transform. It has the same steps and the
        /// same GarbeLor wrapping, and differs only in the location rebuild.
        /// </summary>
        private XElement TransformStudyScriptDataToProcessingActorData(XElement theMedicalRecord, Exercise theExercise, XElement thePatientLocation)
        {
            try
            {
                UpdateSequenceSpecification(theMedicalRecord, theExercise.LocationScene);
                RemoveAnnouncements(theMedicalRecord);
                RemoveNonPatientActors(theMedicalRecord);
                // Unlike the call sheet variant, no scene is passed here. The rebuilt location
                // holds only the patient part. The sequence specification still gets the scene Id
                // in UpdateSequenceSpecification.
                RecreateLocationData(theMedicalRecord, null, thePatientLocation);
                RecreateLocationImageFilePaths(theMedicalRecord, theExercise.FilesDirectoryPath);

                return theMedicalRecord;
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Transform study script data to call sheet actor data failed.", ex);
            }
        }

        /// <summary>
        /// Sets SequenceSpecification/Location/Statement to the scene. Its Reference attribute and
        /// its text both get the scene Id, or "allgemein" when the scene has no Id; for example, Id
        /// "S1" gives Reference "Location::S1" and text "S1". A record missing that path or the
        /// Reference attribute throws a NullReferenceException, which is rethrown as GarbeLor.
        /// </summary>
        private void UpdateSequenceSpecification(XElement theMedicalRecord, XElement theLocationScene)
        {
            if (theLocationScene == null) return;

            try
            {
                var wStatement = theMedicalRecord.Element("SequenceSpecification").Element("Location").Element("Statement");
                wStatement.Attribute("Reference").Value = String.Format("Location::{0}", theLocationScene.Attribute("Id") == null ? "allgemein" : theLocationScene.Attribute("Id").Value);
                wStatement.Value = theLocationScene.Attribute("Id") == null ? "allgemein" : theLocationScene.Attribute("Id").Value;
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Update sequence specification failed.", ex);
            }
        }

        /// <summary>
        /// Removes the one Announcements element from the record, so call sheet and processing
        /// records leave this class without it.
        /// </summary>
        private void RemoveAnnouncements(XElement theMedicalRecord)
        {
            try
            {
                // Single() requires exactly one "Announcements" element anywhere in the record.
                // Zero, or more than one, throws and is rethrown as a GarbeLor.
                theMedicalRecord.Descendants("Announcements").Single().Remove();
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Remove announcements failed.", ex);
            }
        }

        /// <summary>
        /// Removes every Actor whose Part is exactly "Bystander". Patients and any other Part
        /// values stay. An Actor without a Part attribute makes the query throw, which is rethrown
        /// as GarbeLor.
        /// </summary>
        private void RemoveNonPatientActors(XElement theMedicalRecord)
        {
            try
            {
                // ToList takes a snapshot of the matches before removal, so the lazy Descendants
                // walk is not changed while it runs.
                foreach (var wActor in (from aActor in theMedicalRecord.Descendants("Actor") where aActor.Attribute("Part").Value == "Bystander" select aActor).ToList())
                    wActor.Remove();
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Remove non-patient actors (bystanders) failed.", ex);
            }
        }

        /// <summary>
        /// Hands the record's Scene/Location element to a LocationFactory, calls Clear, then adds
        /// the scene and patient parts when they are given. With both null, only Clear is called. A
        /// record without Scene/Location throws, which is rethrown as GarbeLor.
        /// </summary>
        private void RecreateLocationData(XElement theMedicalRecord, XElement theLocationScene, XElement theLocationPatient)
        {
            try
            {
                var wFactory = new LocationFactory(theMedicalRecord.Element("Scene").Element("Location"));
                wFactory.Clear();
                if (theLocationScene != null) wFactory.AddScene(theLocationScene);
                if (theLocationPatient != null) wFactory.AddPatient(theLocationPatient);
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Recreate location data failed.", ex);
            }
        }

        /// <summary>
        /// For every Message with LocationImageFileName, adds LocationSceneImageFilePath as the
        /// directory and file name joined by a backslash, then drops the old attribute. For
        /// example, "C:\Ex" and "a.png" give "C:\Ex\a.png". A null directory formats as empty and
        /// yields "\a.png". It is used on records and on the bare scene element, and returns the
        /// element it was given.
        /// </summary>
        private XElement RecreateLocationImageFilePaths(XElement theMedicalRecord, string theFilesDirectoryPath)
        {
            try
            {
                foreach (var wMessage in from aMessage in theMedicalRecord.Descendants("Message") where aMessage.Attribute("LocationImageFileName") != null select aMessage)
                {
                    wMessage.Add(new XAttribute("LocationSceneImageFilePath", String.Format("{0}\\{1}", theFilesDirectoryPath, wMessage.Attribute("LocationImageFileName").Value)));
                    wMessage.Attribute("LocationImageFileName").Remove();
                }

                return theMedicalRecord;
            }
            catch (Exception ex)
            {
                throw new GarbeLor("Recreate location image file pathes failed.", ex);
            }
        }

        /// <summary>
        /// Builds ExerciseCoverage under the summary, so SetExerciseSummary must have created
        /// ExerciseSummary first. Part 1 holds emergencies, locations and stress factors; part 2
        /// holds the sequence topics.
        /// </summary>
        private void SetExerciseCoverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Add(new XElement("ExerciseCoverage"));

            SetExerciseSpecification1Coverage(theExerciseRecord);
            SetExerciseSpecification2Coverage(theExerciseRecord);
        }

        /// <summary>
        /// Emergency coverage is always built. Location and stress factor coverage are built only
        /// when the header type code is "Script".
        /// </summary>
        private void SetExerciseSpecification1Coverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Add(new XElement("Specification1Coverage"));

            SetExerciseEmergencysCoverage(theExerciseRecord);
            if (theExerciseRecord.Element("ExerciseSpecification").Element("ExerciseType").Attribute("Code").Value == "Script")
                SetExerciseLocationsCoverage(theExerciseRecord);
            if (theExerciseRecord.Element("ExerciseSpecification").Element("ExerciseType").Attribute("Code").Value == "Script")
                SetExerciseStressFactorsCoverage(theExerciseRecord);
        }

        /// <summary>
        /// Gathers the Emergencys statements from every actor's Coverage across all records, sorts
        /// them by text and passes them through Distinct with ElementValueEqualityComparer.
        /// Distinct keeps the sorted order. The selected statements already have parents, so LINQ
        /// to XML adds copies and the records stay intact.
        /// </summary>
        private void SetExerciseEmergencysCoverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Add(
              new XElement("Emergencys", new XAttribute("Title", "Notfallarten"),
                from aStatement in
                  theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements(
                    "Actors").Elements("Actor").Elements("Coverage").Elements("Emergencys").Elements(
                      "Statement").OrderBy(aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer())
                select aStatement));
        }

        /// <summary>
        /// Location coverage comes from each record's SequenceSummary, not from the actors. When
        /// more than one statement results, "keine" entries are dropped and each remaining
        /// statement gets a Reference; for example, text "Wald" gets "Location::Wald". A single
        /// statement, even "keine", is kept without a Reference.
        /// </summary>
        private void SetExerciseLocationsCoverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Add(
              new XElement("Locations", new XAttribute("Title", "Notfallorte"),
                from aStatement in
                  theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements(
                    "SequenceSummary").Elements("SequenceCoverage").Elements("Locations").Elements("Statement").OrderBy(
                      aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer())
                select aStatement));

            if (theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement").Count() > 1)
            {
                // The Remove extension on the sequence collects the matches before removing them,
                // so filtering and removing the same children do not interfere.
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement").Where(aStatement => aStatement.Value == "keine").Select(aStatement => aStatement).Remove();

                foreach (XElement wStatement in theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Element("Locations").Elements("Statement"))
                    wStatement.Add(new XAttribute("Reference", String.Format("Location::{0}", wStatement.Value)));
            }

        }

        /// <summary>
        /// Stress factor coverage follows the emergency pattern. With more than one statement,
        /// "keine" is dropped, but no Reference attributes are added.
        /// </summary>
        private void SetExerciseStressFactorsCoverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Add(
              new XElement("StressFactors", new XAttribute("Title", "Stressfaktoren"),
                from aStatement in
                  theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements(
                    "Actors").Elements("Actor").Elements("Coverage").Elements("StressFactors").Elements(
                      "Statement").OrderBy(aStatement => aStatement.Value).Distinct(new ElementValueEqualityComparer())
                select aStatement));

            if (theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Element("StressFactors").Elements("Statement").Count() > 1)
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification1Coverage").Element("StressFactors").Elements("Statement").Where(aStatement => aStatement.Value == "keine").Select(aStatement => aStatement).Remove();
        }

        /// <summary>
        /// Part 2 holds only the topic list.
        /// </summary>
        private void SetExerciseSpecification2Coverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Add(new XElement("Specification2Coverage"));

            SetExerciseSequencesCoverage(theExerciseRecord);
        }

        /// <summary>
        /// Lists each record's SequenceSpecification/Study/Statement under the title "Akteure",
        /// sorted by text but without Distinct. Two records with the same study therefore both
        /// appear.
        /// </summary>
        private void SetExerciseSequencesCoverage(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseCoverage").Element("Specification2Coverage").Add(
              new XElement("Topics", new XAttribute("Title", "Akteure"),
                from aStatement in theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("SequenceSpecification").Elements("Study").Elements("Statement").OrderBy(aStatement => aStatement.Value)
                select aStatement));
        }

        /// <summary>
        /// Entry point for the summary, used only by scripts and data pages after all records are
        /// added. Material comes before actors and coverage; since each part reads from
        /// MedicalRecords and the header, this order only decides element order inside the summary.
        /// </summary>
        private void SetExerciseSummary(XElement theExerciseRecord)
        {
            theExerciseRecord.Add(new XElement("ExerciseSummary"));

            SetExerciseMaterialSummary(theExerciseRecord);
            SetExerciseActorsSummary(theExerciseRecord);
            SetExerciseCoverage(theExerciseRecord);
        }

        /// <summary>
        /// Adds ExerciseActors with two views of the same actors: one list per sequence and one
        /// list per part.
        /// </summary>
        private void SetExerciseActorsSummary(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Add(new XElement("ExerciseActors"));

            SetExerciseActorsSummaryByStudys(theExerciseRecord);
            SetExerciseActorsSummaryByParts(theExerciseRecord);
        }

        /// <summary>
        /// Each record becomes a Sequence titled "Akteur n: study", numbered from 1 in record
        /// order; for example, the second record with study "X" gives "Akteur 2: X". Its actors are
        /// sorted by Title and get a Postfix with the provider's display name for their Part. Every
        /// record needs SequenceSpecification/Study/Statement and Actors, otherwise a
        /// NullReferenceException follows.
        /// </summary>
        private void SetExerciseActorsSummaryByStudys(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseActors").Add(new XElement("SequenceList"));
            var wSequenceList = theExerciseRecord.Element("ExerciseSummary").Element("ExerciseActors").Element("SequenceList");

            var wOrdinal = 0;
            foreach (var wSequence in theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord"))
            {
                wOrdinal++;
                wSequenceList.Add(new XElement("Sequence",
                  new XAttribute("Title", String.Format("Akteur {0}: {1}", wOrdinal.ToString(), wSequence.Element("SequenceSpecification").Element("Study").Element("Statement").Value)),
                  from aActor in
                    wSequence.Element("Actors").Elements("Actor").OrderBy(aActor => aActor.Attribute("Title").Value)
                  select
                    new XElement("Statement",
                      new XAttribute("Postfix", String.Format(" ({0})", MedicalRecordProvider.Instance.GetPartDisplayName(aActor.Attribute("Part").Value))),
                      aActor.Attribute("Title").Value)));
            }
        }

        /// <summary>
        /// ExerciseMaterial is added only when at least one record has
        /// SequenceSummary/SequenceMaterial. The two helpers depend on this guard, because they
        /// reach ExerciseMaterial without a null check.
        /// </summary>
        private void SetExerciseMaterialSummary(XElement theExerciseRecord)
        {
            if (theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord").Elements("SequenceSummary").Elements("SequenceMaterial").Any())
            {
                theExerciseRecord.Element("ExerciseSummary").Add(new XElement("ExerciseMaterial"));

                SetExerciseMaterialSummaryBySequences(theExerciseRecord);
                SetExerciseMaterialSummaryByObjects(theExerciseRecord);
            }
        }

        /// <summary>
        /// The ordinal counts every record, including those without material, so the numbers match
        /// the actor summary; for example, material only in records 1 and 3 gives "Akteur 1" and
        /// "Akteur 3". Statements are gathered at any depth. Their Postfix is the parent's Title,
        /// shortened to "RUD" for "Realistische Unfall-Darstellung", and a parent without Title
        /// throws. Qualification and Number are copied only when present, because the XElement
        /// constructor ignores null content.
        /// </summary>
        private void SetExerciseMaterialSummaryBySequences(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Add(new XElement("SequenceList"));
            var wSequenceList = theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Element("SequenceList");

            var wOrdinal = 0;
            foreach (var wSequence in theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord"))
            {
                wOrdinal++;
                if (wSequence.Element("SequenceSummary") != null && wSequence.Element("SequenceSummary").Element("SequenceMaterial") != null)
                {
                    wSequenceList.Add(new XElement("Sequence",
                        new XAttribute("Title", String.Format("Akteur {0}: {1}", wOrdinal.ToString(), wSequence.Element("SequenceSpecification").Element("Study").Element("Statement").Value)),
                        from aStatement in
                          wSequence.Element("SequenceSummary").Element("SequenceMaterial").Descendants("Statement").OrderBy(
                              aStatement => aStatement.Value)
                        select
                          new XElement("Statement",
                            aStatement.Attribute("Qualification"),
                            aStatement.Attribute("Number"),
                            new XAttribute("Postfix", String.Format(" ({0})", aStatement.Parent.Attribute("Title").Value == "Realistische Unfall-Darstellung" ? "RUD" : aStatement.Parent.Attribute("Title").Value)),
                            aStatement.Value)));
                }
            }
        }

        /// <summary>
        /// Builds the items once and lets the Patient and Bystander helpers filter them. Actors
        /// with any other Part value appear in no group.
        /// </summary>
        private void SetExerciseActorsSummaryByParts(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseActors").Add(new XElement("PartList"));

            var wPartItemList = GetExerciseActorsSummaryByPartsItems(theExerciseRecord);
            SetExerciseActorsSummaryByPartsPatient(theExerciseRecord, wPartItemList);
            SetExerciseActorsSummaryByPartsBystander(theExerciseRecord, wPartItemList);
        }

        /// <summary>
        /// Same pattern for material, with groups Equipment, Requisite and MakeUp added in that
        /// order. Statements under other parent element names are collected but shown in no group.
        /// </summary>
        private void SetExerciseMaterialSummaryByObjects(XElement theExerciseRecord)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Add(new XElement("ObjectList"));

            var wObjectItemList = GetExerciseMaterialSummaryByObjectsItems(theExerciseRecord);
            SetExerciseMaterialSummaryByMaterialGroupEquipment(theExerciseRecord, wObjectItemList);
            SetExerciseMaterialSummaryByMaterialGroupRequisite(theExerciseRecord, wObjectItemList);
            SetExerciseMaterialSummaryByMaterialGroupMakeUp(theExerciseRecord, wObjectItemList);
        }

        /// <summary>
        /// Pairs each actor's Part with a new Statement that carries the actor Title and a Postfix
        /// " (Akteur n)", where n is the 1-based record position. Every record must have an Actors
        /// element.
        /// </summary>
        private IList<SequenceActorsSummaryItem> GetExerciseActorsSummaryByPartsItems(XElement theExerciseRecord)
        {
            var wItemList = new List<SequenceActorsSummaryItem>();

            var wOrdinal = 0;
            foreach (var wSequence in theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord"))
            {
                wOrdinal++;
                foreach (var wActor in wSequence.Element("Actors").Elements("Actor"))
                    wItemList.Add(new SequenceActorsSummaryItem(wActor.Attribute("Part").Value, new XElement("Statement",
                        new XAttribute("Postfix", String.Format(" (Akteur {0})", wOrdinal.ToString())),
                                    wActor.Attribute("Title").Value)));
            }
            return wItemList;
        }

        /// <summary>
        /// The Patient group is always added, even when empty, with its statements sorted by actor
        /// title.
        /// </summary>
        private void SetExerciseActorsSummaryByPartsPatient(XElement theExerciseRecord, IList<SequenceActorsSummaryItem> theItems)
        {
            theExerciseRecord.Element("ExerciseSummary").Element("ExerciseActors").Element("PartList").Add(
              new XElement("Patient", new XAttribute("Title", "Patienten"),
                from aItem in theItems where aItem.Part == "Patient" orderby aItem.Statement.Value
                select aItem.Statement));
        }

        private void SetExerciseActorsSummaryByPartsBystander(XElement theExerciseRecord, IList<SequenceActorsSummaryItem> theItems)
        {
            // For scripts, bystanders were already removed by RemoveNonPatientActors. So this group
            // only appears for records that keep them.
            if (theItems.Where(aItem => aItem.Part == "Bystander").Any())
            {
                // Selects the same Statement objects built in
                // GetExerciseActorsSummaryByPartsItems. Since each item has one Part, each element
                // is placed under only one group.
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseActors").Element("PartList").Add(
                  new XElement("Bystander", new XAttribute("Title", "Statisten"),
                    from aItem in theItems where aItem.Part == "Bystander" orderby aItem.Statement.Value
                    select aItem.Statement));
            }
        }

        /// <summary>
        /// The material group is the local name of each statement's direct parent, and the Postfix
        /// carries the 1-based record number. Records without SequenceMaterial add nothing but
        /// still advance the number.
        /// </summary>
        private IList<SequenceMaterialSummaryItem> GetExerciseMaterialSummaryByObjectsItems(XElement theExerciseRecord)
        {
            var wItemList = new List<SequenceMaterialSummaryItem>();

            var wOrdinal = 0;
            foreach (var wSequence in theExerciseRecord.Element("MedicalRecords").Elements("MedicalRecord"))
            {
                wOrdinal++;
                if (wSequence.Element("SequenceSummary") != null && wSequence.Element("SequenceSummary").Element("SequenceMaterial") != null)
                {
                    foreach (var wObject in wSequence.Element("SequenceSummary").Element("SequenceMaterial").Descendants("Statement"))
                        wItemList.Add(new SequenceMaterialSummaryItem(wObject.Parent.Name.LocalName, new XElement("Statement",
                          wObject.Attribute("Qualification"),
                          wObject.Attribute("Number"),
                            new XAttribute("Postfix", String.Format(" (Akteur {0})", wOrdinal.ToString())),
                                        wObject.Value)));
                }
            }
            return wItemList;
        }

        /// <summary>
        /// Each group helper adds its element only when at least one item of that group exists, and
        /// sorts its statements by text. With no Equipment items, for example, no Equipment element
        /// appears.
        /// </summary>
        private void SetExerciseMaterialSummaryByMaterialGroupEquipment(XElement theExerciseRecord, IList<SequenceMaterialSummaryItem> theItemList)
        {
            if (theItemList.Where(aItem => aItem.MaterialGroup == "Equipment").Any())
            {
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Element("ObjectList").Add(
                  new XElement("Equipment", new XAttribute("Title", "Ausrüstung"),
                    from aItem in theItemList where aItem.MaterialGroup == "Equipment" orderby aItem.Statement.Value
                    select aItem.Statement));
            }
        }

        /// <summary>
        /// MakeUp is shown with the title "Notfalldarstellung". It is called last, after Requisite,
        /// so it ends the object list.
        /// </summary>
        private void SetExerciseMaterialSummaryByMaterialGroupMakeUp(XElement theExerciseRecord, IList<SequenceMaterialSummaryItem> theItemList)
        {
            if (theItemList.Where(aItem => aItem.MaterialGroup == "MakeUp").Any())
            {
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Element("ObjectList").Add(
                  new XElement("MakeUp", new XAttribute("Title", "Notfalldarstellung"),
                    from aItem in theItemList where aItem.MaterialGroup == "MakeUp" orderby aItem.Statement.Value
                    select aItem.Statement));
            }
        }

        /// <summary>
        /// Requisite follows Equipment in the object list, because
        /// SetExerciseMaterialSummaryByObjects calls it second.
        /// </summary>
        private void SetExerciseMaterialSummaryByMaterialGroupRequisite(XElement theExerciseRecord, IList<SequenceMaterialSummaryItem> theItemList)
        {
            if (theItemList.Where(aItem => aItem.MaterialGroup == "Requisite").Any())
            {
                theExerciseRecord.Element("ExerciseSummary").Element("ExerciseMaterial").Element("ObjectList").Add(
                  new XElement("Requisite", new XAttribute("Title", "Requisiten"),
                    from aItem in theItemList where aItem.MaterialGroup == "Requisite" orderby aItem.Statement.Value
                    select aItem.Statement));
            }
        }
    }
}
