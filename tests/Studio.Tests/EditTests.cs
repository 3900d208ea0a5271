/*
 * Each test builds or loads a study or emergency record as an XElement, changes it where needed,
 * and checks what Inspect, Validate and IsValid report. GetCleanEmergency and GetCleanStudy return
 * a new record on every call, and the save tests expect both records to pass Inspect and Validate.
 * The save tests write into Data-User under the suite's application path and reload the
 * MedicalRecordProvider singleton. Their finally blocks delete the file and reload again, so other
 * tests in the collection see the catalogues as they were. The constructor's LoadData must run
 * first, because GetCleanStudy and the mode checks read the loaded catalogue.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// Edit a study or an emergency: what the edit tab does with a form's record (StudyEditView.GetStudy,
    /// EmergencyEditView.GetEmergency): inspect, validate against the shipped schemas, save into the
    /// user folder and reload the catalogues. The forms and field editors are WPF and are followed by
    /// reading.
    /// </summary>
    [Collection("Suite")]
    public class EditTests
    {
        /// <summary>
        /// Shared fixture, used only to resolve paths under the application folder through
        /// ApplicationPath.
        /// </summary>
        private readonly SuiteFixture mySuite;

        public EditTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
            // Loads the catalogues that GetCleanStudy reads through
            // MedicalRecordProvider.Instance.Emergencys and that Emergency_InspectModes compares
            // against.
            MedicalRecordProvider.Instance.LoadData();
        }

        #region records as the forms build them

        /// <summary>
        /// Builds an emergency with every block Inspect checks filled in, so a single change in a
        /// case produces a single error. The body part code "%LR% Arm" has the same form that
        /// GetBodyPartId("Arm") returns. The position's title and picture are the first entries of
        /// PositionProvider, so they match a known position.
        /// </summary>
        private static XElement GetCleanEmergency()
        {
            return new XElement("Notfallart", new XAttribute("Name", "Testnotfall"), new XAttribute("Titel", "Testnotfall"),
                new XElement("SchluesselWoerter",
                    new XElement("Fachgebiete", new XElement("Fachgebiet", new XAttribute("Code", "C"))),
                    new XElement("KoerperRegionen", new XElement("KoerperRegion", new XAttribute("Code", "Extremitäten"))),
                    new XElement("KoerperTeile", new XElement("KoerperTeil", new XAttribute("Code", "%LR% Arm"), new XAttribute("Defect", "Verletzung")))),
                new XElement("Patient", new XElement("Mime", new XAttribute("Rolle", "Patient"), new XAttribute("Alter", "30"), new XAttribute("Geschlecht", "-"),
                    new XElement("Rolle", new XElement("Anweisung", new XAttribute("Titel", "sitzt"))))),
                new XElement("Material", new XElement("Ausruestung", new XElement("Gegenstand", new XAttribute("Qualifikation", "EH"), new XAttribute("Titel", "Dreiecktuch")))),
                new XElement("Befund", new XAttribute("VerdachtsDiagnose", "Fraktur"),
                    new XElement("Bewusstsein", new XElement("Lage", "orientiert"), new XElement("Schmerzen", "-"), new XElement("Pupillen", "-")),
                    new XElement("Atmung", new XElement("Lage", "-"), new XElement("Frequenz", "-")),
                    new XElement("Kreislauf", new XElement("Lage", "-"), new XElement("Frequenz", "-"), new XElement("Rhythmus", "-"), new XElement("Blutdruck", "-"),
                        new XElement("Blutsauerstoff", "-"), new XElement("Blutzucker", "-"), new XElement("Temperatur", "-")),
                    new XElement("Verletzungen", new XElement("Aussage", new XAttribute("Titel", "Sturz")))),
                new XElement("Massnahmen",
                    new XElement("Lagerung", new XAttribute("Titel", PositionProvider.Instance.PositionTitles.First().Value), new XAttribute("Bild", PositionProvider.Instance.PositionIds.First().Value)),
                    new XElement("Massnahme", new XAttribute("Qualifikation", "EH"), new XAttribute("Titel", "Arm ruhigstellen"))));
        }

        /// <summary>
        /// Builds a study that passes Inspect in mode "New". It has one Lage message for each of
        /// EH, SSD, San and RD, and removing one of them gives "Anzahl Lage-Meldung falsch". Its
        /// emergency name comes from the first catalogued emergency, so it is spelled as the
        /// catalogue spells it.
        /// </summary>
        private static XElement GetCleanStudy()
        {
            return new XElement("Fallbeispiel", new XAttribute("Name", "Testfall"), new XAttribute("Titel", "Testfall"),
                new XElement("Meldung", new[] { "EH", "SSD", "San", "RD" }.Select(aId => new XElement("Lage", new XAttribute("Qualifikation", aId), "Meldung"))),
                new XElement("SituationVorOrt", "Situation"),
                new XElement("Notfallorte", new XElement("Notfallort", new XAttribute("Name", "Ort"), new XElement("SituationVorOrt", new XElement("Aussage", "Aussage")))),
                new XElement("Notfallarten", new XElement("Notfallart", new XAttribute("Name", MedicalRecordProvider.Instance.Emergencys.First().Attribute("Name").Value), new XAttribute("Seitigkeit", "links"))),
                new XElement("Mimen", new XElement("Mime", new XAttribute("Rolle", "Passant"), new XAttribute("Alter", "-"), new XAttribute("Geschlecht", "-"),
                    new XElement("Rolle", new XElement("Anweisung", new XAttribute("Titel", "ruft um Hilfe"))))),
                new XElement("Kommentar", new XElement("Bemerkung", new XAttribute("Titel", "Hinweis"), "Text")),
                new XElement("Historie", new XElement("Version", new XAttribute("Release", "0.1"), new XAttribute("Autor", "Test"), new XAttribute("Datum", "2026-01-01"), new XAttribute("Bemerkung", "-"))));
        }

        /// <summary>
        /// Inspect and Validate return null when they find nothing. Otherwise this collects the
        /// text of each Error child, so null becomes an empty array that Assert.Equal and
        /// Assert.Contains can use.
        /// </summary>
        private static string[] GetErrors(XElement theErrors)
        {
            return theErrors == null ? new string[0] : theErrors.Elements("Error").Select(aError => aError.Value).ToArray();
        }

        #endregion

        #region emergency

        [Fact]
        public void Emergency_CleanRecordIsSavedIntoTheUserFolderAndReloaded()
        {
            XElement aEmergency = GetCleanEmergency();
            // Both checks must pass before the record is saved, as the edit tab does before
            // saving.
            Assert.Null(Emergency.Inspect(aEmergency, "New"));
            Assert.Null(Emergency.Validate(aEmergency));

            // The user file name is "Notfallart--" followed by the record's Name, inside
            // Data-User\Fallbeispiele.
            string aFilePath = mySuite.ApplicationPath("Data-User\\Fallbeispiele\\Notfallart--Testnotfall.xml");
            // CreateDirectory does nothing when the folder already exists, so a run after an
            // earlier one does not fail here.
            Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
            try
            {
                Emergency.Save(aEmergency, aFilePath);
                // Only a reload makes the saved file visible. After it, the name "Testnotfall"
                // must report the origin "User" for both the emergency and the study lookup.
                MedicalRecordProvider.Instance.ReloadData();
                Assert.Equal("User", MedicalRecordProvider.Instance.GetEmergencyOrigin("Testnotfall"));
                Assert.Equal("User", MedicalRecordProvider.Instance.GetStudyOrigin("Testnotfall"));
            }
            finally
            {
                // The finally block runs even if an assert fails, so the test record does not stay
                // in the user folder. The second reload removes it from the singleton's data too.
                File.Delete(aFilePath);
                MedicalRecordProvider.Instance.ReloadData();
            }
        }

        [Fact]
        public void Emergency_DefaultRecordFailsInspectAndValidate()
        {
            // The default emergency has no title, no ID and no Massnahme. Inspect must report at
            // least these three errors, and the schema check must reject it as well.
            XElement aEmergency = Emergency.CreateDefaultEmergency();
            string[] anErrors = GetErrors(Emergency.Inspect(aEmergency, "New"));
            Assert.Contains("Kenndaten - Notfallart Titel fehlt. Bitte Titel definieren.", anErrors);
            Assert.Contains("Kenndaten - Notfallart ID fehlt. Bitte ID definieren.", anErrors);
            Assert.Contains("Hilfeleistungen fehlen. Bitte definieren Sie die notwendigen Hilfeleistungen.", anErrors);
            Assert.NotNull(Emergency.Validate(aEmergency));
            Assert.False(Emergency.IsValid(aEmergency));
        }

        [Fact]
        public void Emergency_InspectReportsOneFailingRulePerBlock()
        {
            // Each case breaks one rule in a fresh clean record and names a phrase of the expected
            // message. For example, the Name "Test notfall" must give an error containing "ID
            // enthält Leerzeichen".
            var aCases = new (Action<XElement> Break, string Error)[]
            {
                (e => e.Attribute("Name").Value = "Test notfall", "ID enthält Leerzeichen"),
                (e => e.Descendants("KoerperTeil").First().Attribute("Defect").Value = "kaputt", "Defekt 'kaputt' des 1. Körperteiles"),
                (e => e.Descendants("Anweisung").First().Attribute("Titel").Value = "geht", "Rolle 'geht' ist nicht 'steht', 'sitzt' oder 'liegt'"),
                (e => e.Descendants("Gegenstand").First().Attribute("Qualifikation").Value = "SSD", "Qualifikation 'SSD' des 1. Gegenstand"),
                (e => e.Descendants("Massnahme").Remove(), "Hilfeleistungen fehlen"),
                (e => e.Add(new XElement("Anmerkungen", new XElement("Anmerkung", new XAttribute("Titel", "unbekannt")))), "Text 'unbekannt' der 1. Anmerkung"),
            };
            foreach (var aCase in aCases)
            {
                // A new record on each pass keeps the breaks of earlier cases from adding up.
                XElement aEmergency = GetCleanEmergency();
                aCase.Break(aEmergency);
                // Assert.Single fails if a break causes more than one error, so each case proves
                // that it touches only one block.
                Assert.Contains(aCase.Error, Assert.Single(GetErrors(Emergency.Inspect(aEmergency, "New"))));
            }

            // A poisoning picked from the intoxication list passes.
            XElement aPoisoned = GetCleanEmergency();
            // Adds a finding whose Vergiftung value is the first id of the intoxication list. This
            // shows that a valid poisoning adds no error.
            aPoisoned.Element("Befund").Add(new XElement("Erkrankungen", new XAttribute("Vergiftung", EmergencyEnumerationListProvider.Instance.GetIntoxicationIdEnumerations().First()), new XElement("Aussage", new XAttribute("Titel", "Übelkeit"))));
            Assert.Null(Emergency.Inspect(aPoisoned, "New"));
        }

        [Fact]
        public void Emergency_InspectModes()
        {
            // Copies the Name and Titel of the first catalogued emergency, so both are already in
            // use.
            XElement aCatalogued = MedicalRecordProvider.Instance.Emergencys.First();
            XElement aEmergency = GetCleanEmergency();
            aEmergency.Attribute("Name").Value = aCatalogued.Attribute("Name").Value;
            aEmergency.Attribute("Titel").Value = aCatalogued.Attribute("Titel").Value;

            // A new record and a changed copy need a title and an ID not yet in use.
            Assert.Equal(2, GetErrors(Emergency.Inspect(aEmergency, "New")).Count(aError => aError.Contains("bereits in Verwendung")));
            // The mode "ChangeCopy" checks use the same way as "New": two in-use errors, one for
            // the title and one for the ID.
            Assert.Equal(2, GetErrors(Emergency.Inspect(aEmergency, "ChangeCopy")).Count(aError => aError.Contains("bereits in Verwendung")));

            // Without a mode the position's picture is required instead.
            aEmergency.Descendants("Lagerung").Single().Attribute("Bild").Remove();
            // With a null mode the catalogued name and title raise no error. Once the picture
            // attribute is removed, the missing Bild is the one error left.
            Assert.Equal("Lagerung - Bild fehlt. Bitte Bild definieren.", Assert.Single(GetErrors(Emergency.Inspect(aEmergency, null))));
        }

        [Fact]
        public void EmergencyEnumerationListProvider_ListsFromTheShippedSchema()
        {
            EmergencyEnumerationListProvider aProvider = EmergencyEnumerationListProvider.Instance;

            // Every field code of the schema has a title, and every list the editors read is there.
            Assert.All(aProvider.GetFieldIdEnumerations(), aId => Assert.True(aProvider.IsFieldId(aId)));
            Assert.All(new[] { aProvider.GetBodyRegionIdEnumerations(), aProvider.GetBodyPartTitleEnumerations(), aProvider.GetOrganTitleEnumerations(), aProvider.GetDefectIdEnumerations(),
                               aProvider.GetConsciousnessStateIdEnumerations(), aProvider.GetConsciousnessPainIdEnumerations(), aProvider.GetRespirationStateIdEnumerations(),
                               aProvider.GetCirculationStateIdEnumerations(), aProvider.GetCirculationRhythmusIdEnumerations(), aProvider.GetSexIdEnumerations(),
                               aProvider.GetFractureIdEnumerations(), aProvider.GetInfectionIdEnumerations(), aProvider.GetIntoxicationIdEnumerations(), aProvider.GetPositionTitleEnumerations(),
                               aProvider.GetNoteTitleEnumerations(), aProvider.GetEntryTitleEnumerations(), aProvider.GetAbbreviationTitleEnumerations() },
                       aList => Assert.NotEmpty(aList));
            // The qualification list is exactly EH, San, RD in this order. Because SSD is not in
            // it, the SSD case above fails with "Qualifikation 'SSD' des 1. Gegenstand".
            Assert.Equal(new[] { "EH", "San", "RD" }, aProvider.GetQualificationIdEnumerations());

            // Titles of sided body parts and organs map back to their ids.
            Assert.Contains("Arm", aProvider.GetBodyPartTitleEnumerations());
            // Sided body parts and organs are stored with the "%LR%" prefix, and their titles drop
            // it. So "Arm" maps to "%LR% Arm" and back.
            Assert.Equal("%LR% Arm", aProvider.GetBodyPartId("Arm"));
            Assert.Equal("Auge", aProvider.GetOrganTitle("%LR% Auge"));
            Assert.Equal("%LR% Auge", aProvider.GetOrganId("Auge"));
        }

        #endregion

        #region the shipped catalogues, as the forms open them

        [Fact]
        public void ShippedCatalogueRecordsAreValidAndClean()
        {
            // Every shipped emergency must pass the schema check and Inspect with a null mode.
            // Joining both error lists lets one failing assert show all messages of a record.
            foreach (XElement aEmergency in XElement.Load(mySuite.ApplicationPath("Data\\MedicalCases\\Notfallarten.xml")).Elements("Notfallart"))
                Assert.Equal(new string[0], GetErrors(Emergency.Validate(aEmergency)).Concat(GetErrors(Emergency.Inspect(aEmergency, null))));
            // Every shipped study gets the same pair of checks.
            foreach (XElement aStudy in XElement.Load(mySuite.ApplicationPath("Data\\MedicalCases\\Fallbeispiele.xml")).Elements("Fallbeispiel"))
                Assert.Equal(new string[0], GetErrors(Study.Validate(aStudy)).Concat(GetErrors(Study.Inspect(aStudy, null))));
        }

        #endregion

        #region study

        [Fact]
        public void Study_CleanRecordIsSavedIntoTheUserFolderAndReloaded()
        {
            XElement aStudy = GetCleanStudy();
            // Like the emergency case, the record must pass both checks before it is saved.
            Assert.Null(Study.Inspect(aStudy, "New"));
            Assert.Null(Study.Validate(aStudy));

            // Study files are named "Fallbeispiel--" plus the record's Name, in the same user
            // folder as emergencies.
            string aFilePath = mySuite.ApplicationPath("Data-User\\Fallbeispiele\\Fallbeispiel--Testfall.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(aFilePath));
            try
            {
                Study.Save(aStudy, aFilePath);
                MedicalRecordProvider.Instance.ReloadData();
                // After the reload, the saved study's origin must be "User".
                Assert.Equal("User", MedicalRecordProvider.Instance.GetStudyOrigin("Testfall"));
            }
            finally
            {
                // The file is deleted and the data reloaded even when an assert fails.
                File.Delete(aFilePath);
                MedicalRecordProvider.Instance.ReloadData();
            }
        }

        [Fact]
        public void Study_DefaultRecordNeedsTitleAndEmergency()
        {
            XElement aStudy = Study.CreateDefaultStudy();
            // Inspect must return exactly these two errors, in this order.
            Assert.Equal(new[] { "Kenndaten - Fallbeispiel Titel fehlt. Bitte Titel setzen.", "Notfallart fehlt. Bitte mindestens eine Notfallart setzen." }, GetErrors(Study.Inspect(aStudy, "New")));
            // The schema accepts the default study even though Inspect rejects it, unlike the
            // default emergency.
            Assert.Null(Study.Validate(aStudy));
        }

        [Fact]
        public void Study_InspectReportsOneFailingRulePerBlock()
        {
            // These cases work like the emergency cases. For example, the emergency name
            // "unbekannt" is not in the catalogue and must give "Notfallart 'unbekannt' ist falsch
            // geschrieben".
            var aCases = new (Action<XElement> Break, string Error)[]
            {
                (s => s.Descendants("Lage").First().Remove(), "Anzahl Lage-Meldung falsch"),
                (s => s.Element("SituationVorOrt").Value = "", "Allgemein gültige Situation vor Ort fehlt"),
                (s => s.Descendants("Notfallort").Single().Attribute("Name").Value = "", "Ort des 2. Notfallortes fehlt"),
                (s => s.Descendants("Notfallart").Single().Attribute("Name").Value = "unbekannt", "Notfallart 'unbekannt' ist falsch geschrieben"),
                (s => s.Descendants("Mime").Single().Element("Rolle").Remove(), "Rolle des 1. Mimen fehlt"),
                (s => s.Descendants("Bemerkung").Single().Value = " ", "1. Aussage des 1. Kommentars ist leer"),
            };
            foreach (var aCase in aCases)
            {
                // A fresh record on each pass, so exactly one rule is broken at a time.
                XElement aStudy = GetCleanStudy();
                aCase.Break(aStudy);
                Assert.Contains(aCase.Error, Assert.Single(GetErrors(Study.Inspect(aStudy, "New"))));
            }
        }

        [Fact]
        public void Study_ValidateAgainstTheShippedSchema()
        {
            XElement aStudy = GetCleanStudy();
            // "links" passes the schema in the clean study; "oben" must be rejected.
            aStudy.Descendants("Notfallart").Single().Attribute("Seitigkeit").Value = "oben";
            Assert.NotNull(Study.Validate(aStudy));
            // IsValid must agree with Validate: false when Validate returns errors.
            Assert.False(Study.IsValid(aStudy));
        }

        #endregion
    }
}
