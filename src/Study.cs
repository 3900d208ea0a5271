/*
 * Builds, saves, inspects and schema-validates case-study XML elements rooted at Fallbeispiel, and
 * checks sequence elements that refer to such studies, all through static methods over LINQ to
 * XML. The creation methods produce a Fallbeispiel with a Meldung of four Lage entries keyed by
 * Qualifikation, a SituationVorOrt, Notfallarten and a Historie; Save writes that element as a
 * file's root. Inspect runs a fixed series of private checks that append German messages to one
 * shared error element and returns it only when something was found. Validate instead wraps a copy
 * of the study in a Fallbeispiele root and validates it against an XSD loaded from the application
 * directory. The sequence checks first clear earlier results and then record each problem as a
 * Status attribute and Errors children on the sequence itself, with name lookups delegated to
 * MedicalRecordProvider and StressFactorsProvider.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml.Linq;

using System.Linq;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Holds no state: every member is static and works on the XElement passed in, so the caller
    /// owns the tree and sees every change the Check methods make to it.
    /// </summary>
    public class Study
    {
        #region Constants

        /// <summary>
        /// The five text properties supply the Lage and SituationVorOrt texts the
        /// CreateDefaultStudy overloads write, one per helper qualification: EH, SSD, San and RD,
        /// plus the common scene.
        /// </summary>
        public static string DefaultAnnouncementQualificationEh
        {
            get
            {
                return "Sie werden um Hilfe gebeten.";
            }
        }
        public static string DefaultAnnouncementQualificationSsd
        {
            get
            {
                return "Die Schulsanitätergruppe, bei der Sie eingeteilt sind, wird alarmiert.";
            }
        }
        public static string DefaultAnnouncementQualificationSan
        {
            get
            {
                return "Bei einer Sanitätsabstellung werden sie um Hilfe gebeten.";
            }
        }
        /// <summary>
        /// Within this class only the parameterless CreateDefaultStudy uses this RD text; the
        /// overload taking an emergency formats its own RD text that includes the emergency's
        /// title.
        /// </summary>
        public static string DefaultAnnouncementQualificationRd
        {
            get
            {
                return "Sie erhalten den Einsatzauftrag: 'Notfall'.";
            }
        }
        /// <summary>
        /// Used as the study-level SituationVorOrt text by both CreateDefaultStudy overloads, which
        /// keeps InspectDefaultLocationData from reporting an empty scene for a default study.
        /// </summary>
        public static string DefaultCommonScene
        {
            get
            {
                return "Am Einsatzort finden sie eine erkrankte/verletzte Person vor.";
            }
        }

        #endregion


        #region Interface

        #region Creation

        /// <summary>
        /// Builds a new study from an emergency element, copying its Name and Titel and listing it
        /// as the only Notfallart, so the result starts out with one emergency type already
        /// referenced.
        /// </summary>
        public static XElement CreateDefaultStudy(XElement theEmergency)
        {
            XElement aStudy = new XElement("Fallbeispiel");

            // The XAttribute copy constructor needs an existing attribute: if theEmergency lacks
            // Name or Titel, Attribute returns null and the constructor throws
            // ArgumentNullException before anything is added.
            aStudy.Add
                (
                    new XAttribute(theEmergency.Attribute("Name")),
                    new XAttribute(theEmergency.Attribute("Titel"))
                );
            // The four Lage entries are created in the order EH, SSD, San, RD, which is the set
            // InspectAnnouncementData expects. Only RD takes the emergency title: a Titel of
            // "Asthma" gives "Sie erhalten den Einsatzauftrag: 'Asthma; Notfall'.".
            aStudy.Add
                (
                    new XElement
                    (
                        "Meldung",
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "EH"),
                            DefaultAnnouncementQualificationEh
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "SSD"),
                            DefaultAnnouncementQualificationSsd
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "San"),
                            DefaultAnnouncementQualificationSan
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "RD"),
                            String.Format("Sie erhalten den Einsatzauftrag: '{0}; Notfall'.", theEmergency.Attribute("Titel").Value)
                        )
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "SituationVorOrt",
                        DefaultCommonScene
                    )
                );
            // The Notfallart reuses the emergency's Name attribute, which InspectEmergencyData
            // later checks through MedicalRecordProvider.IsEmergencyId.
            aStudy.Add
                (
                    new XElement
                    (
                        "Notfallarten",
                        new XElement
                        (
                            "Notfallart",
                            new XAttribute(theEmergency.Attribute("Name"))
                        )
                    )
                );
            // Starts the history with a single Version entry at release 0.1, dated with the
            // current local date in yyyy-MM-dd form.
            aStudy.Add
                (
                    new XElement
                    (
                        "Historie",
                        new XElement
                        (
                            "Version",
                            new XAttribute("Release", "0.1"),
                            new XAttribute("Autor", "SymeLix"),
                            new XAttribute("Datum", DateTime.Now.ToString("yyyy-MM-dd")),
                            new XAttribute("Bemerkung", "-")
                        )
                    )
                );

            return aStudy;
        }

        /// <summary>
        /// Builds a default study without an emergency: same structure and default texts, but with
        /// an empty title and no Notfallart, so Inspect reports a missing title and a missing
        /// emergency type until both are set.
        /// </summary>
        public static XElement CreateDefaultStudy()
        {
            XElement aStudy = new XElement("Fallbeispiel");

            // The Name comes from the current local time formatted from year down to seconds,
            // joined with hyphens. Two studies created within the same second therefore get the
            // same Name.
            aStudy.Add
                (
                    new XAttribute("Name", DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")),
                    new XAttribute("Titel", "")
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "Meldung",
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "EH"),
                            DefaultAnnouncementQualificationEh
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "SSD"),
                            DefaultAnnouncementQualificationSsd
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "San"),
                            DefaultAnnouncementQualificationSan
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "RD"),
                            DefaultAnnouncementQualificationRd
                        )
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "SituationVorOrt",
                        DefaultCommonScene
                    )
                );
            // Left empty on purpose here; InspectEmergencyData counts Notfallart descendants and
            // reports an error when there are none.
            aStudy.Add
                (
                    new XElement
                    (
                        "Notfallarten"
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "Historie",
                        new XElement
                        (
                            "Version",
                            new XAttribute("Release", "0.1"),
                            new XAttribute("Autor", "SymeLix"),
                            new XAttribute("Datum", DateTime.Now.ToString("yyyy-MM-dd")),
                            new XAttribute("Bemerkung", "-")
                        )
                    )
                );

            return aStudy;
        }


        /// <summary>
        /// Builds the same skeleton with every text and attribute value empty, including the
        /// Historie version fields. Inspect on such a template reports the missing title and ID,
        /// all four Lage texts, the scene and the emergency type.
        /// </summary>
        public static XElement CreateStudyTemplate()
        {
            XElement aStudy = new XElement("Fallbeispiel");

            aStudy.Add
                (
                    new XAttribute("Name", ""),
                    new XAttribute("Titel", "")
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "Meldung",
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "EH"),
                            ""
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "SSD"),
                            ""
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "San"),
                            ""
                        ),
                        new XElement
                        (
                            "Lage",
                            new XAttribute("Qualifikation", "RD"),
                            ""
                        )
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "SituationVorOrt",
                        ""
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "Notfallarten"
                    )
                );
            aStudy.Add
                (
                    new XElement
                    (
                        "Historie",
                        new XElement
                        (
                            "Version",
                            new XAttribute("Release", ""),
                            new XAttribute("Autor", ""),
                            new XAttribute("Datum", ""),
                            new XAttribute("Bemerkung", "")
                        )
                    )
                );

            return aStudy;
        }

        #endregion


        #region Persitsence

        /// <summary>
        /// Writes the study as the root of a new XML document with a UTF-8 declaration and two
        /// single-space comments ahead of the root element.
        /// </summary>
        public static void Save(XElement theStudy, string theDataFilePath)
        {
            try
            {
                FileInfo aDataFileInfo = new FileInfo(theDataFilePath);
                XDocument aData = new XDocument(new XDeclaration("1.0", "utf-8", null));

                aData.Add(new XComment(" "));
                aData.Add(new XComment(" "));
                // When theStudy has no parent, Add attaches the element itself to aData, so
                // afterwards it belongs to that document; a study that already has a parent is
                // added as a copy instead.
                aData.Add(theStudy);
                // XDocument.Save replaces any existing file at this path.
                aData.Save(theDataFilePath);
            }
            catch (Exception anException)
            {
                // Any failure, whether from building the document or from file access, is rethrown
                // as GarbeLor carrying the path, with the original exception as inner exception.
                throw new GarbeLor(String.Format("Save Study File '{0}' failed.", theDataFilePath), anException);
            }
        }


        #endregion


        #region Inspection

        /// <summary>
        /// Runs every content check in a fixed order and collects all findings instead of stopping
        /// at the first one. The order of the calls sets the order of the Error children in the
        /// result.
        /// </summary>
        public static XElement Inspect(XElement theStudy, string theEditMode)
        {
            XElement anErrors = new XElement("SpecificationErrors");

            InspectIdentityData(theStudy, theEditMode, anErrors);
            InspectAnnouncementData(theStudy, anErrors);
            InspectDefaultLocationData(theStudy, anErrors);
            InspectLocationData(theStudy, anErrors);
            InspectEmergencyData(theStudy, anErrors);
            InspectBystanderData(theStudy, anErrors);
            InspectCommentData(theStudy, anErrors);

           // Returning null rather than an empty element lets callers test for success with a null
           // check, as IsGood does.
           return anErrors.HasElements ? anErrors : null;
        }

        /// <summary>
        /// True exactly when Inspect finds no specification errors; it always passes the edit mode
        /// "New".
        /// </summary>
        public static bool IsGood(XElement theStudy)
        {
            return Inspect(theStudy, "New") != null ? false : true;
        }


        #endregion


        #region Validation

        /// <summary>
        /// Validates a copy of the study against the Fallbeispiele schema and returns one Error
        /// element per validation message, or null when the schema reports nothing.
        /// </summary>
        public static XElement Validate(XElement theStudy)
        {
            XElement aErrors = new XElement("XmlSchemaErrors");

            // The schema describes a Fallbeispiele document, so the study is wrapped in that root
            // with a Version attribute set to today's date. new XElement(theStudy) makes a deep
            // copy, so the caller's element is not moved into this temporary document.
            XDocument aVirtualFile = new XDocument
                (
                    new XElement
                    (
                        "Fallbeispiele",
                        new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd")),
                        new XElement(theStudy)
                    )
                );

            // Because a handler is supplied, XDocument.Validate passes each schema error and
            // warning to the lambda instead of throwing, so every message is collected in one
            // pass.
            aVirtualFile.Validate
            (
                GetSchemaSet(),
                (object sender, ValidationEventArgs theValidationEventArgruments) =>
                {
                    aErrors.Add(new XElement("Error", theValidationEventArgruments.Message));
                }
             );

            return aErrors.HasElements ? aErrors : null;
        }


        /// <summary>
        /// Same wrapping and validation as Validate, but only records whether the handler ran at
        /// least once.
        /// </summary>
        public static bool IsValid(XElement theStudy)
        {
            bool? aResult = null;

            XDocument aVirtualFile = new XDocument
                (
                    new XElement
                    (
                        "Fallbeispiele",
                        new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd")),
                        new XElement(theStudy)
                    )
                );

            aVirtualFile.Validate
                (
                    GetSchemaSet(),
                    (object sender, ValidationEventArgs e) =>
                    {
                        aResult = false;
                    }
                 );

            // aResult stays null when no validation event fires, which maps to true; any event
            // sets it to false.
            return aResult == false ? false : true;
        }


        /// <summary>
        /// Loads the schema file anew on every call from Data\MedicalCases under the application
        /// root directory given by PathProvider.
        /// </summary>
        public static XmlSchemaSet GetSchemaSet()
        {
            try
            {
                XmlSchemaSet anXmlSchemaSet = new XmlSchemaSet();

                // A null target namespace makes XmlSchemaSet take the namespace declared in the
                // schema file itself; load or compile errors of the schema surface here.
                anXmlSchemaSet.Add(null, String.Format(@"{0}\Data\MedicalCases\Fallbeispiele.xsd", PathProvider.Instance.ApplicationRootDirectoryPath));
                return anXmlSchemaSet;
            }
            catch (Exception anException)
            {
                // The message rebuilds the same path as the Add call above, so the failing file
                // can be identified from the GarbeLor text.
                throw new GarbeLor(string.Format(@"Get Study XML Schema '{0}\{1}' failed.",
                                                             PathProvider.Instance.ApplicationRootDirectoryPath, @"Data\MedicalCases\Fallbeispiele.xsd"), anException);
            }
        }


        #endregion


        #region Checking

        /// <summary>
        /// Gives the yes-or-no form of CheckSequence: it returns false at the first failing test
        /// and changes nothing on the sequence, while CheckSequence records every problem.
        /// </summary>
        public static bool IsSequenceApplicable(XElement theSequence)
        {
            // StoryBook is required; if it is missing, Element returns null and .Value throws.
            // Location, Laterality and StressFactors are optional and are checked only when present.
            if (!IsStudyTitleApplicable(theSequence.Element("StoryBook").Value)) return false;

            // The location is judged against the study named in StoryBook, not against a global
            // list, so the same location can be valid for one study and invalid for another.
            if (theSequence.Element("Location") != null)
                if (!IsLocationTitleApplicable(theSequence.Element("Location").Value, theSequence.Element("StoryBook").Value)) return false;

            if (theSequence.Element("Laterality") != null)
                if (!IsLateralityTitleApplicable(theSequence.Element("Laterality").Value)) return false;

            // A StressFactors element without any StressFactor children passes, since
            // IsStressFactorsApplicable returns true for an empty list.
            if (theSequence.Element("StressFactors") != null)
                if (!IsStressFactorsApplicable(theSequence.Element("StressFactors"))) return false;

            return true;
        }


        /// <summary>
        /// Re-checks a sequence in place. The old Status attribute and Errors element are removed
        /// first so that repeated checks do not pile up stale messages. After a clean run the
        /// sequence has no Status attribute at all.
        /// </summary>
        public static void CheckSequence(XElement theSequence)
        {
            if (theSequence.Attribute("Status") != null)
                theSequence.Attribute("Status").Remove();
            if (theSequence.Element("Errors") != null)
                theSequence.Element("Errors").Remove();

            // All four checks run even after one fails, so a sequence can end up with several
            // Error entries, in the order study, location, laterality, stress factors.
            CheckSequenceStudy(theSequence);
            CheckSequenceLocation(theSequence);
            CheckSequenceLaterality(theSequence);
            CheckSequenceStressFactors(theSequence);
        }

        /// <summary>
        /// Needs a StoryBook child: without one, Element returns null and reading Value throws
        /// NullReferenceException.
        /// </summary>
        public static void CheckSequenceStudy(XElement theSequence)
        {
            if (!IsStudyTitleApplicable(theSequence.Element("StoryBook").Value))
            {
                SetSequenceToError
                (
                    theSequence,
                    String.Format("Der Titel des Fallbeispieles '{0}' ist falsch geschrieben oder das Fallbeispiel steht nicht zur Verfügung.",
                                  theSequence.Element("StoryBook").Value)
                );
            }
        }

        public static void CheckSequenceLocation(XElement theSequence)
        {
            // Location is checked only when the study title is known, because whether a location
            // is available depends on the study; an unknown study is reported by
            // CheckSequenceStudy instead. Exercise sequences have no Location of their own.
            if (theSequence.Element("Location") != null && IsStudyTitleApplicable(theSequence.Element("StoryBook").Value) &&
                    !IsLocationTitleApplicable(theSequence.Element("Location").Value, theSequence.Element("StoryBook").Value))
            {
                // Picks the message by asking whether the location name exists at all. A known
                // location that is not offered for this study gets the "not available" text; an
                // unknown name gets the "misspelled" text.
                if (MedicalRecordProvider.Instance.IsLocationTitle(theSequence.Element("Location").Value))
                {
                    SetSequenceToError
                    (
                        theSequence,
                        String.Format("Der im Fallbeispiel verwendete Notfallort '{0}' steht für das Fallbeispiel nicht zur Verfügung.",
                                      theSequence.Element("Location").Value)
                    );
                }
                else
                {
                    SetSequenceToError
                    (
                        theSequence,
                        String.Format("Der im Fallbeispiel verwendete Notfallort '{0}' ist falsch geschrieben.",
                                      theSequence.Element("Location").Value)
                    );
                }
            }
        }

        /// <summary>
        /// Laterality is optional; only a present value that the provider rejects is reported.
        /// </summary>
        public static void CheckSequenceLaterality(XElement theSequence)
        {
            if (theSequence.Element("Laterality") != null)
            {
                if (!IsLateralityTitleApplicable(theSequence.Element("Laterality").Value))
                {
                    SetSequenceToError
                    (
                        theSequence,
                        String.Format("Die Seitigkeit '{0}' ist falsch geschrieben.",
                                      theSequence.Element("Laterality").Value)
                    );
                }
            }
        }

        /// <summary>
        /// Unlike IsStressFactorsApplicable, this reports each rejected factor separately, so two
        /// misspelled factors produce two Error entries.
        /// </summary>
        public static void CheckSequenceStressFactors(XElement theSequence)
        {
            if (theSequence.Element("StressFactors") != null)
            {
                foreach (XElement aStressFactor in theSequence.Element("StressFactors").Elements("StressFactor"))
                {
                    // The literal "keine" marks the absence of stress factors and is accepted
                    // without asking StressFactorsProvider.
                    if (aStressFactor.Value == "keine")
                    {
                    }
                    else if (!IsStressFactorTitleApplicable(aStressFactor.Value))
                    {
                        SetSequenceToError
                        (
                            theSequence,
                            String.Format("Der Stressfaktor '{0}' ist falsch geschrieben oder steht nicht zur Verfügung.",
                                          aStressFactor.Value)
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Creates the Status attribute and the Errors container only on the first error, then
        /// appends the message. Because CheckSequence removes both beforehand, the Status value is
        /// always "Error" whenever it exists.
        /// </summary>
        private static void SetSequenceToError(XElement theSequence, string theError)
        {
            if (theSequence.Attribute("Status") == null) theSequence.Add(new XAttribute("Status", "Error"));
            if (theSequence.Element("Errors") == null) theSequence.Add(new XElement("Errors"));

            theSequence.Element("Errors").Add(new XElement("Error", theError));
        }

        #endregion


        #region Applicability

        /// <summary>
        /// The applicability helpers below pass the name straight to the provider singletons and
        /// return their answer unchanged.
        /// </summary>
        public static bool IsStudyTitleApplicable(string theStudyTitle)
        {
            return MedicalRecordProvider.Instance.IsStudyTitle(theStudyTitle);
        }

        public static bool IsLocationTitleApplicable(string theLocationTitle, string theStudyTitle)
        {
            return MedicalRecordProvider.Instance.IsLocationOfStudy(theLocationTitle, theStudyTitle);
        }

        public static bool IsLateralityTitleApplicable(string theLateralityTitle)
        {
            return MedicalRecordProvider.Instance.IsLateralityTitleApplicable(theLateralityTitle);
        }

        /// <summary>
        /// Scans every StressFactor and turns the nullable flag false on any rejected title,
        /// skipping "keine". The loop does not stop early, so every title is still sent to the
        /// provider.
        /// </summary>
        public static bool IsStressFactorsApplicable(XElement theStressFactors)
        {
            bool? aResult = null;

            foreach (XElement aStressFactor in theStressFactors.Elements("StressFactor"))
            {
                if (aStressFactor.Value == "keine")
                {
                }
                else if (!IsStressFactorTitleApplicable(aStressFactor.Value)) aResult = false;
            }

            // null, meaning nothing was rejected, including the case of no StressFactor children,
            // maps to true.
            return aResult == false ? false : true;
        }

        public static bool IsStressFactorTitleApplicable(string theStressFactorTitle)
        {
            return StressFactorsProvider.Instance.IsStressFactorTitleApplicable(theStressFactorTitle);
        }

        #endregion

        #endregion


        #region Helper - Inspection

        /// <summary>
        /// Tells a missing attribute apart from an empty one through the wording "definieren"
        /// versus "setzen". Titel and Name are checked independently, so a study can get one error
        /// for each.
        /// </summary>
        private static void InspectIdentityData(XElement theStudy, string theEditMode, XElement theErrors)
        {
            if (theStudy.Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error", "Kenndaten - Fallbeispiel Titel fehlt. Bitte Titel definieren."));
            }
            else if (theStudy.Attribute("Titel").Value == "")
            {
                theErrors.Add(new XElement("Error", "Kenndaten - Fallbeispiel Titel fehlt. Bitte Titel setzen."));
            }

            if (theStudy.Attribute("Name") == null)
            {
                theErrors.Add(new XElement("Error", "Kenndaten - Fallbeispiel ID fehlt. Bitte ID definieren."));
            }
            else if (theStudy.Attribute("Name").Value == "")
            {
                theErrors.Add(new XElement("Error", "Kenndaten - Fallbeispiel ID fehlt. Bitte ID setzen."));
            }
        }

        /// <summary>
        /// The checks form a chain that stops at the first structural problem: no Meldung, then a
        /// Lage count other than four, then any Lage without Qualifikation. Only a structurally
        /// complete Meldung has its four texts checked.
        /// </summary>
        private static void InspectAnnouncementData(XElement theStudy, XElement theErrors)
        {
            if (theStudy.Element("Meldung") == null)
            {
                theErrors.Add(new XElement("Error", "Meldung fehlt. Bitte Meldung definieren."));
            }
            else if (theStudy.Element("Meldung").Elements("Lage").Count() != 4)
            {
                theErrors.Add(new XElement("Error", "Anzahl Lage-Meldung falsch. Bitte vier Lage-Meldung (EH, SSD, San, RD) definieren."));
            }
            else if (theStudy.Element("Meldung").Elements("Lage").Where(aStatement => aStatement.Attribute("Qualifikation") != null).Count() != 4)
            {
                theErrors.Add(new XElement("Error", "Bei mindestens einer Lage-Meldung fehlt die Qualifikation der Helfer. Bitte Lage-Meldung ergänzen (Attribute 'Qualifikation' := {EH, SSD, San, RD})."));
            }
            else
            {
                // Each line takes the first Lage with the given qualification code. This relies on
                // the four codes EH, SSD, San and RD each being present; if one is missing, for
                // example two EH and no RD, First finds no match and throws
                // InvalidOperationException.
                if (theStudy.Element("Meldung").Elements("Lage").Where(aStatement => aStatement.Attribute("Qualifikation").Value == "EH").First().Value == "")
                    theErrors.Add(new XElement("Error", "Text Lage-Meldung Erste Hilfe fehlt. Bitte Lage beschreiben."));
                if (theStudy.Element("Meldung").Elements("Lage").Where(aStatement => aStatement.Attribute("Qualifikation").Value == "SSD").First().Value == "")
                    theErrors.Add(new XElement("Error", "Text Lage-Meldung Schulsanitätsdienst fehlt. Bitte Lage beschreiben."));
                if (theStudy.Element("Meldung").Elements("Lage").Where(aStatement => aStatement.Attribute("Qualifikation").Value == "San").First().Value == "")
                    theErrors.Add(new XElement("Error", "Text Lage-Meldung Sanitätsdienst fehlt. Bitte Lage beschreiben."));
                if (theStudy.Element("Meldung").Elements("Lage").Where(aStatement => aStatement.Attribute("Qualifikation").Value == "RD").First().Value == "")
                    theErrors.Add(new XElement("Error", "Text Lage-Meldung Rettungsdienst fehlt. Bitte Lage beschreiben."));
            }
        }

        /// <summary>
        /// This is the study-level scene, a direct child whose text must be non-empty; the
        /// per-location scenes are checked in InspectLocationData by their Aussage children
        /// instead.
        /// </summary>
        private static void InspectDefaultLocationData(XElement theStudy, XElement theErrors)
        {
            if (theStudy.Element("SituationVorOrt") == null)
            {
                theErrors.Add(new XElement("Error", "Allgemein gültige Situation vor Ort fehlt. Bitte Situation vor Ort definieren."));
            }
            else if (theStudy.Element("SituationVorOrt").Value == "")
            {
                theErrors.Add(new XElement("Error", "Allgemein gültige Situation vor Ort fehlt. Bitte Situation beschreiben."));
            }
        }

        /// <summary>
        /// Checks every Notfallort anywhere below the study, each needing a non-empty Name and a
        /// SituationVorOrt with at least one Aussage. Descendants is evaluated again for each
        /// access, so an element is found by its index in document order.
        /// </summary>
        private static void InspectLocationData(XElement theStudy, XElement theErrors)
        {
            for (int anI = 0; anI < theStudy.Descendants("Notfallort").Count(); anI++)
            {
                // The message number is the index plus two, so the first Notfallort found is
                // reported as "2." and the third as "4.".
                if (theStudy.Descendants("Notfallort").ElementAt(anI).Attribute("Name") == null ||
                        theStudy.Descendants("Notfallort").ElementAt(anI).Attribute("Name").Value == "")
                    theErrors.Add(new XElement("Error", String.Format("Ort des {0}. Notfallortes fehlt. Bitte Titel setzen oder Notfallort löschen.", anI + 2)));

                if (theStudy.Descendants("Notfallort").ElementAt(anI).Element("SituationVorOrt") == null ||
                        theStudy.Descendants("Notfallort").ElementAt(anI).Element("SituationVorOrt").Elements("Aussage").Count() == 0)
                    theErrors.Add(new XElement("Error", String.Format("Situation vor Ort des {0}. Notfallortes fehlt. Bitte Situation beschreiben oder Notfallort löschen.", anI + 2)));
            }
        }

        /// <summary>
        /// Requires at least one Notfallart anywhere in the study. Each one needs a Name that
        /// MedicalRecordProvider accepts as an emergency ID; an empty Name is not handled
        /// separately and goes to that lookup.
        /// </summary>
        private static void InspectEmergencyData(XElement theStudy, XElement theErrors)
        {
            if (theStudy.Descendants("Notfallart").Count() == 0) theErrors.Add(new XElement("Error", "Notfallart fehlt. Bitte mindestens eine Notfallart setzen."));

            for (int anI = 0; anI < theStudy.Descendants("Notfallart").Count(); anI++)
            {
                // Numbering again uses the index plus two, so with two Notfallart elements the
                // first one lacking Name is reported as "2.".
                if (theStudy.Descendants("Notfallart").ElementAt(anI).Attribute("Name") == null)
                {
                    theErrors.Add(new XElement("Error", String.Format("Identifikation der {0}. Notfallart fehlt. Bitte Identifikation setzen oder Notfallart löschen.", anI + 2)));
                }
                else if (!MedicalRecordProvider.Instance.IsEmergencyId(theStudy.Descendants("Notfallart").ElementAt(anI).Attribute("Name").Value))
                    theErrors.Add(new XElement("Error", String.Format("Notfallart '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Notfallart aus Liste setzen.", theStudy.Descendants("Notfallart").ElementAt(anI).Attribute("Name").Value)));
            }
        }

        /// <summary>
        /// Runs the five per-person checks for each Mime descendant in document order. The
        /// numbering here is the index plus one, so the first Mime is "1.".
        /// </summary>
        private static void InspectBystanderData(XElement theStudy, XElement theErrors)
        {
            for (int anI = 0; anI < theStudy.Descendants("Mime").Count(); anI++)
            {
                InspectBystanderData(theStudy, anI, theErrors);
            }
        }

        /// <summary>
        /// Each sub-check locates the Mime again through its index; all five always run, so one
        /// Mime can produce up to five errors.
        /// </summary>
        private static void InspectBystanderData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            InspectBystanderPersonData(theStudy, theBystanderIndex, theErrors);
            InspectBystanderAgeData(theStudy, theBystanderIndex, theErrors);
            InspectBystanderSexData(theStudy, theBystanderIndex, theErrors);
            InspectBystanderMakeUpData(theStudy, theBystanderIndex, theErrors);
            InspectBystanderRoleData(theStudy, theBystanderIndex, theErrors);
        }

        private static void InspectBystanderPersonData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            // Rolle here is the attribute; the Rolle element is checked separately in
            // InspectBystanderRoleData.
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Rolle") == null)
            {
                theErrors.Add(new XElement("Error", String.Format("Person des {0}. Mimen fehlt. Bitte Person definieren oder Mimen löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Rolle").Value == "")
            {
                theErrors.Add(new XElement("Error", String.Format("Person des {0}. Mimen fehlt. Bitte Person setzen oder Mimen löschen.", theBystanderIndex + 1)));
            }
        }

        private static void InspectBystanderAgeData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Alter") == null)
            {
                theErrors.Add(new XElement("Error", String.Format("Alter des {0}. Mimen fehlt. Bitte Alter definieren oder Mimen löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Alter").Value == "")
            {
                theErrors.Add(new XElement("Error", String.Format("Alter des {0}. Mimen fehlt. Bitte Alter setzen oder '-' setzen oder Mimen löschen.", theBystanderIndex + 1)));
            }
        }

        private static void InspectBystanderSexData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Geschlecht") == null)
            {
                theErrors.Add(new XElement("Error", String.Format("Geschlecht des {0}. Mimen fehlt. Bitte Geschlecht definieren oder Mimen löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Attribute("Geschlecht").Value == "")
            {
                theErrors.Add(new XElement("Error", String.Format("Geschlecht des {0}. Mimen fehlt. Bitte Geschlecht setzen oder Mimen löschen.", theBystanderIndex + 1)));
            }
        }

        /// <summary>
        /// Darstellung is optional and a missing one adds nothing. A present one must have at least
        /// one Anweisung, and every Anweisung must carry a Titel attribute.
        /// </summary>
        private static void InspectBystanderMakeUpData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Darstellung") == null) return;

            // Incomplete instructions are found by comparing counts: with three Anweisung elements
            // of which two have Titel, 3 differs from 2 and the "unvollständige" error is added.
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Darstellung").Elements("Anweisung").Count() == 0)
            {
                theErrors.Add(new XElement("Error", String.Format("Darstellung des {0}. Mimen enthält keine Anweisungen. Bitte Darstellung vollständig definieren oder löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Darstellung").Elements("Anweisung").Count() !=
                        theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Darstellung").Elements("Anweisung").
                            Where(aStatement => aStatement.Attribute("Titel") != null).Count())
            {
                theErrors.Add(new XElement("Error", String.Format("Darstellung des {0}. Mimen enthält unvollständige Anweisungen. Bitte Darstellung vervollständigen oder löschen.", theBystanderIndex + 1)));
            }
        }

        /// <summary>
        /// Unlike Darstellung, the Rolle element is required, then held to the same rules: at least
        /// one Anweisung, each with a Titel, checked by the same count comparison.
        /// </summary>
        private static void InspectBystanderRoleData(XElement theStudy, int theBystanderIndex, XElement theErrors)
        {
            if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Rolle") == null)
            {
                theErrors.Add(new XElement("Error", String.Format("Rolle des {0}. Mimen fehlt. Bitte Rolle definieren oder Mimen löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Rolle").Elements("Anweisung").Count() == 0)
            {
                theErrors.Add(new XElement("Error", String.Format("Rolle des {0}. Mimen enthält keine Anweisungen. Bitte Rolle vollständig definieren oder Mimen löschen.", theBystanderIndex + 1)));
            }
            else if (theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Rolle").Elements("Anweisung").Count() !=
                        theStudy.Descendants("Mime").ElementAt(theBystanderIndex).Element("Rolle").Elements("Anweisung").
                            Where(aStatement => aStatement.Attribute("Titel") != null).Count())
            {
                theErrors.Add(new XElement("Error", String.Format("Rolle des {0}. Mimen enthält unvollständige Anweisungen. Bitte Rolle vervollständigen oder Mimen löschen.", theBystanderIndex + 1)));
            }
        }

        /// <summary>
        /// Only direct Kommentar children are checked. Each needs at least one Bemerkung, only the
        /// first Bemerkung must carry a Titel, and every Bemerkung must contain more than
        /// whitespace.
        /// </summary>
        private static void InspectCommentData(XElement theStudy, XElement theErrors)
        {
            if (theStudy.Elements("Kommentar").Count() == 0) return;

            for (int anI = 0; anI < theStudy.Elements("Kommentar").Count(); anI++)
            {
                if (theStudy.Elements("Kommentar").ElementAt(anI).Elements("Bemerkung").Count() == 0)
                {
                    theErrors.Add(new XElement("Error", String.Format("Titel und Bemerkung des {0}. Kommentars fehlen. Bitte Kommentar vollständig definieren oder Kommentar löschen.", anI + 1)));
                }
                else
                {
                    // A Kommentar can collect several errors: a missing title on the first
                    // Bemerkung plus one error per blank Bemerkung.
                    for (int aJ = 0; aJ < theStudy.Elements("Kommentar").ElementAt(anI).Elements("Bemerkung").Count(); aJ++)
                    {
                        if (aJ == 0)
                        {
                            if (theStudy.Elements("Kommentar").ElementAt(anI).Elements("Bemerkung").ElementAt(0).Attribute("Titel") == null)
                            {
                                theErrors.Add(new XElement("Error", String.Format("Titel des {0}. Kommentars fehlt. Bitte Titel definieren oder Kommentar löschen.", anI + 1)));
                            }
                        }

                        // Trim makes whitespace-only text count as empty: in the second Kommentar,
                        // a second Bemerkung containing only spaces is reported as "2. Aussage des
                        // 2. Kommentars ist leer".
                        if (theStudy.Elements("Kommentar").ElementAt(anI).Elements("Bemerkung").ElementAt(aJ).Value.Trim() == "")
                        {
                            theErrors.Add(new XElement("Error", String.Format("{0}. Aussage des {1}. Kommentars ist leer. Bitte Text ergänzen oder Aussage löschen.", aJ + 1, anI + 1)));
                        }
                    }
                }
            }
        }

        #endregion
    }
}
