/*
 * Builds, saves, checks and schema-validates XML descriptions of emergency cases held as LINQ to
 * XML elements, using static methods that keep no state between calls. CreateDefaultEmergency
 * assembles a skeleton case from four private builders, and Save writes any case element into a
 * new UTF-8 document on disk. Inspect runs a fixed sequence of private rule checks. Each check
 * appends German Error messages to one SpecificationErrors element that Inspect creates, and
 * Inspect returns that element only when something was added; IsGood reduces the result to a
 * Boolean. Validate and IsValid wrap a copy of the case in a dated Notfallarten root and check it
 * against the schema set from GetSchemaSet. Known IDs, titles and list entries are looked up
 * through provider singletons.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// The <c>Emergency</c> class provides methods for general management
    /// of <u>embedded</u> (i.e., a file is defined per patient) or
    /// <b>self-maintained</b> emergency cases (each file describes a general
    /// {not patient-specific} case) as well.
    /// 
    /// Embedded (i.e., a file is defined per patient) and self-maintained
    /// emergency cases (each file describes a general {not patient-specific}
    /// case).
    /// Implements static functions to deal with these XML files.
    /// </summary>
    public class Emergency
    {
        /// <summary>
        /// The function <see cref="CreateDefaultEmergency()"/>
        /// creates an LINQ XML-Element 'Emergency' with default values.
        /// </summary>
        /// <seealso cref="GetDefaultKeyWords()"/>
        /// <seealso cref="GetDefaultPatient()"/>
        /// <seealso cref="GetDefaultResults()"/>
        /// <seealso cref="GetDefaultTreatment()"/>
        public static XElement CreateDefaultEmergency()
        {
            // The root is named Notfallart, and its four sections are appended in a fixed order:
            // key words, patient, findings, treatment. The skeleton has no Titel or Name attribute
            // on the root, so Inspect reports both as missing until the caller sets them.
            XElement aEmergency = new XElement("Notfallart");
            aEmergency.Add(GetDefaultKeyWords());
            aEmergency.Add(GetDefaultPatient());
            aEmergency.Add(GetDefaultResults());
            aEmergency.Add(GetDefaultTreatment());
            // Traced through Inspect, a fresh default still collects many errors: the empty Code
            // and Defect of its single KoerperTeil, the empty VerdachtsDiagnose, the absence of
            // both Erkrankungen and Verletzungen, a Mime with no attributes and no Rolle child, an
            // empty Lagerung Titel and no Massnahme elements. The result is a starting point for
            // editing, not a case that passes IsGood.
            return aEmergency;
        }
        /// <summary>
        /// The function <see cref="Save(System.Xml.Linq.XElement, System.String)"/>
        /// saves an LINQ XML-Element 'Emergency'.
        /// </summary>
        /// <seealso cref="CreateDefaultEmergency()"/>
        public static void Save(XElement theEmergency, String theDataFilePath)
        {
            // Everything from building the document to writing the file is inside the try block,
            // so an invalid path, a missing directory, denied access or any I/O error leaves this
            // method only as the exception thrown in the catch block below.
            try
            {
                FileInfo aFileInfo = new FileInfo(theDataFilePath);
                // The declaration carries version 1.0 and encoding utf-8 with no standalone value.
                // XDocument.Save writes it as the first line of the file and encodes the text to
                // match.
                XDocument aData = new XDocument(
                        new XDeclaration("1.0", "utf-8", null),
                        new Object[] { });
                // Two comment nodes, each holding a single space, are placed before the root, so
                // the saved file shows two near-empty comments ahead of the case element.
                aData.Add(
                        new XComment(" "));
                aData.Add(new XComment(" "));
                // Adding the case makes it the document root. Under LINQ to XML rules, an element
                // that already has a parent is cloned on Add, while a parentless element becomes
                // attached to this new document. XDocument.Save then creates or overwrites the
                // file at the given path.
                aData.Add(theEmergency);
                aData.Save(theDataFilePath);
            }
            catch (Exception theException)
            {
                // The original exception is kept as the inner exception of GarbeLor, and the
                // message names the target path, so the cause of a failed save is not lost when it
                // is rethrown.
                throw new GarbeLor(
                    String.Format("Save Emergency File '{0}' failed.",
                                  theDataFilePath), theException);
            }
        }
        /// <summary>
        /// The function <see cref="Inspect(System.Xml.Linq.XElement, System.String)"/>
        /// inspects an LINQ XML-Element 'Emergency'.
        /// </summary>
        public static XElement Inspect(XElement theEmergency, String theEditMode)
        {
            // All checks share this one element. Each private Inspect method only appends Error
            // children and never removes any, so messages appear in the order the sections run
            // below: identity, body parts, patient and findings, material, treatment, remarks. A
            // failing section never stops later sections from running.
            XElement anErrors = new XElement("SpecificationErrors");
            // theEditMode is passed only to the identity and treatment checks. "New" and
            // "ChangeCopy" turn on the duplicate lookups for Titel and Name, and null turns on the
            // Lagerung Bild check. Any other value skips both, which suits re-checking a case that
            // is already recorded.
            InspectIdentityData(theEmergency,
                                theEditMode,
                                anErrors);
            InspectBodyPartData(theEmergency,
                                anErrors);
            InspectPatientData(theEmergency,
                               anErrors);
            InspectMaterialData(theEmergency,
                                anErrors);
            InspectTreatmentData(theEmergency,
                                 theEditMode,
                                 anErrors);
            InspectRemarkData(theEmergency,
                              anErrors);
            // When no check added anything, HasElements is false and null is returned instead of
            // an empty element, so callers treat null as meaning no specification errors were
            // found.
            return (anErrors.HasElements == true) ? anErrors : null;
        }
        /// <summary>
        /// The function <see cref="IsGood(System.Xml.Linq.XElement)"/>
        /// checks whether an LINQ XML-Element 'Emergency' is perfect.
        /// </summary>
        /// <seealso cref="Inspect(System.Xml.Linq.XElement, System.String)"/>
        public static Boolean IsGood(XElement theEmergency)
        {
            // Inspect runs in "New" mode, so a title or ID that MedicalRecordProvider already
            // knows counts as a defect here. The Lagerung Bild check, which needs a null mode, is
            // not applied. The result is true exactly when Inspect returns null.
            return ((Inspect(theEmergency, "New") != null) == false);
        }
        /// <summary>
        /// The function <see cref="Validate(System.Xml.Linq.XElement)"/>
        /// checks whether an LINQ XML-Element 'Emergency' is
        /// conform to the official XML schema.
        /// </summary>
        public static XElement Validate(XElement theEmergency)
        {
            // Unlike Inspect, this checks structure and datatypes against the XSD and performs
            // none of the provider lookups. Every message the schema validator raises becomes one
            // Error child of XmlSchemaErrors.
            XElement aErrors = new XElement("XmlSchemaErrors");
            // The schema describes the whole collection file, so the case is placed inside a
            // temporary Notfallarten root. The root's Version attribute is the local current date
            // as four-digit year, month and day joined by hyphens. The XElement copy constructor
            // deep-copies the case, so the caller's element is never attached to this temporary
            // document.
            XDocument aData = new XDocument(
                            new Object[]
                            {
                                new XElement("Notfallarten",
                                    new XAttribute(
                                        "Version",
                                        DateTime.Now.ToString("yyyy-MM-dd")),
                                        new XElement(theEmergency))
                            });
            // Because a handler is supplied, XDocument.Validate reports problems through the
            // callback instead of throwing XmlSchemaValidationException. Errors and warnings are
            // therefore gathered in one pass over the document. GetSchemaSet can still throw
            // GarbeLor before validation begins.
            aData.Validate(GetSchemaSet(), delegate(object sender, ValidationEventArgs theValidationEventArgruments)
                {
                    // Only the message text is kept; severity, line and position from the event
                    // arguments are not recorded in the Error element.
                    aErrors.Add(new XElement("Error", theValidationEventArgruments.Message));
                });
            // A null result means the validator raised no event at all, mirroring the null
            // convention of Inspect.
            return (aErrors.HasElements == true) ? aErrors : null;
        }
        /// <summary>
        /// The function <see cref="IsValid(System.Xml.Linq.XElement)"/>
        /// checks whether an LINQ XML-Element 'Emergency' is valid.
        /// </summary>
        /// <seealso cref="Validate(System.Xml.Linq.XElement)"/>
        public static Boolean IsValid(XElement theEmergency)
        {
            // The nullable flag stays null while the handler never fires. Any validation event,
            // whether an error or a warning, sets it to false.
            Boolean? aResult = null;
            XDocument aData = new XDocument(
                            new Object[]
                            {
                                new XElement("Notfallarten",
                                    new XAttribute(
                                        "Version",
                                        DateTime.Now.ToString("yyyy-MM-dd")),
                                        new XElement(theEmergency))
                            });
            // Same temporary wrapper and schema set as Validate, but this method records only
            // whether any event occurred, not what the events were.
            aData.Validate(GetSchemaSet(), delegate(object sender, ValidationEventArgs e) {aResult = false; });
            // Returns true only when no validation event occurred, which is exactly the case in
            // which Validate returns null for the same element and schema.
            return (aResult.HasValue == false || aResult.Value == true);
        }
        /// <summary>
        /// The function <see cref="GetSchemaSet()"/>
        /// gets the XML-Schema set for XML data file 'Notfallarten'.
        /// </summary>
        public static XmlSchemaSet GetSchemaSet()
        {
            try
            {
                // A fresh XmlSchemaSet is built on every call and nothing is cached, so each
                // Validate or IsValid call reads the schema file again.
                XmlSchemaSet result = new XmlSchemaSet();
                // The null target namespace tells XmlSchemaSet to use whatever targetNamespace the
                // XSD itself declares. The file path is ApplicationRootDirectoryPath followed by
                // Data, MedicalCases and Notfallarten.xsd, joined with literal backslashes.
                result.Add(null, String.Format("{0}\\Data\\MedicalCases\\Notfallarten.xsd", PathProvider.Instance.ApplicationRootDirectoryPath));
                return result;
            }
            catch (Exception theException)
            {
                // A missing or malformed schema file, or an unreadable path, surfaces as GarbeLor.
                // The message repeats the same path, and the original exception is kept as the
                // inner exception.
                throw new GarbeLor(
                    String.Format("Get Emergency XML schema '{0}' failed.",
                                  String.Format("{0}\\Data\\MedicalCases\\Notfallarten.xsd", PathProvider.Instance.ApplicationRootDirectoryPath)),
                    theException);
            }
        }
        /// <summary>
        /// The function <see cref="AreAllEmergencyIdsApplicable(System.Collections.Generic.IEnumerable{System.Xml.Linq.XAttribute})"/>
        /// checks whether the list of specified emergency attributes are emergency IDs.
        /// </summary>
        public static Boolean AreAllEmergencyIdsApplicable(IEnumerable<XAttribute> theEmergencyIds)
        {
            // An empty sequence yields true. The loop stops at the first attribute value that
            // MedicalRecordProvider does not recognize as an emergency ID. Only each attribute's
            // Value is consulted; attribute names play no part.
            foreach (XAttribute aEmergencyId in theEmergencyIds)
            {
                if (MedicalRecordProvider.Instance.IsEmergencyId(aEmergencyId.Value) == false)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// The function <see cref="GetNotApplicableEmergencyId(System.Collections.Generic.IEnumerable{System.Xml.Linq.XAttribute})"/>
        /// obtains the first emergency ID in specified list of attributes that is not
        /// a valid emergency ID.
        /// </summary>
        public static String GetNotApplicableEmergencyId(IEnumerable<XAttribute> theEmergencyIds)
        {
            // Uses the same predicate and order as AreAllEmergencyIdsApplicable, so for the same
            // input it returns null whenever that method returns true. Example: values A, B, C
            // where B is unknown returns "B", and C is never checked. An empty sequence returns
            // null.
            foreach (XAttribute anEmergencyId in theEmergencyIds)
            {
                if (MedicalRecordProvider.Instance.IsEmergencyId(anEmergencyId.Value) == false)
                    return anEmergencyId.Value;
            }
            return null;
        }
        /// <summary>
        /// The private function <see cref="InspectIdentityData(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the identity of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectIdentityData(XElement theEmergency,
                                                String theEditMode,
                                                XElement theErrors)
        {
            // The four identity checks always run in this order, and each may add its own errors.
            // Only the title and ID checks depend on the edit mode; Fachgebiet and KoerperRegion
            // are checked the same way in every mode.
            InspectIdentityDataTitle(theEmergency,
                                     theEditMode,
                                     theErrors);
            InspectIdentityDataId(theEmergency,
                                  theEditMode,
                                  theErrors);
            InspectIdentityDataField(theEmergency,
                          theErrors);
            InspectIdentityDataBodyRegion(theEmergency,
                               theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectIdentityDataTitle(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the title of the identity of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectIdentityDataTitle(XElement theEmergency,
                                                     String theEditMode,
                                                     XElement theErrors)
        {
            // Titel is an attribute of the case root, checked in three stages: missing, empty,
            // then already in use. The empty test compares with "" exactly, so a whitespace-only
            // title such as a single space passes this stage and goes on to the duplicate lookup.
            if (theEmergency.Attribute("Titel") == null)
            {
                // String.Format("{0}{1}", text, "") returns the text unchanged. Every message in
                // this class is built with this same pattern, sometimes with an inner
                // String.Format that inserts a value or a position.
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kenndaten - Notfallart Titel fehlt. Bitte Titel definieren.",
                                  "")));
            }
            else
            {
                if (theEmergency.Attribute("Titel").Value == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      "Kenndaten - Notfallart Titel fehlt. Bitte Titel setzen.",
                                      "")));
                }
                else
                {
                    // The duplicate lookup runs only for new cases and changed copies. In any
                    // other mode, including null, a title that MedicalRecordProvider already knows
                    // raises no error here.
                    if (theEditMode == "New" ||
                        theEditMode == "ChangeCopy")
                    {
                        if (MedicalRecordProvider.Instance.IsEmergencyTitle(theEmergency.Attribute("Titel").Value))
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Kenndaten - Notfallart Titel '{0}' ist bereits in Verwendung. Bitte neuen Titel verwenden.",
                                                            theEmergency.Attribute("Titel").Value),
                                              "")));
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectIdentityDataId(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the identifier of the identity of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectIdentityDataId(XElement theEmergency,
                                                  String theEditMode,
                                                  XElement theErrors)
        {
            // The case ID is read from the root's Name attribute and goes through the same missing
            // and exactly-empty stages as Titel before the mode-dependent lookup.
            if (theEmergency.Attribute("Name") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kenndaten - Notfallart ID fehlt. Bitte ID definieren.",
                                  "")));
            }
            else
            {
                if (theEmergency.Attribute("Name").Value == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      "Kenndaten - Notfallart ID fehlt. Bitte Titel setzen.",
                                      "")));
                }
                else
                {
                    if (theEditMode == "New" ||
                        theEditMode == "ChangeCopy")
                    {
                        // Here IsEmergencyId answering true is the error. This is the reverse of
                        // AreAllEmergencyIdsApplicable, where an unknown ID is the failure.
                        if (MedicalRecordProvider.Instance.IsEmergencyId(theEmergency.Attribute("Name").Value))
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Kenndaten - Notfallart ID '{0}' ist bereits in Verwendung. Bitte neue ID verwenden.",
                                                            theEmergency.Attribute("Name").Value),
                                              "")));
                    }
                    // The space test runs in every edit mode and independently of the duplicate
                    // lookup, so one ID can produce both messages. The suggestion removes every
                    // space; for example, "Akut Fall" is suggested as "AkutFall". Only the space
                    // character is tested; tabs and other whitespace are not.
                    if (theEmergency.Attribute("Name").Value.Contains(" "))
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Kenndaten - Notfallart ID enthält Leerzeichen (' '). Bitte ID ohne Leerzeichen definieren (Vorschlag: '{0}').",
                                                        theEmergency.Attribute("Name").Value.Replace(" ","")),
                                          "")));
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectIdentityDataField(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the field of the identity of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectIdentityDataField(XElement theEmergency,
                                                     XElement theErrors)
        {
            // Descendants searches the whole subtree, so Fachgebiet elements anywhere below the
            // root are counted, including those inside SchluesselWoerter/Fachgebiete as built by
            // GetDefaultKeyWords. A count of zero gives a single missing error and no further
            // field checks.
            if (theEmergency.Descendants("Fachgebiet").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kenndaten - Fachgebiet fehlt. Bitte Fachgebiet definieren.",
                                  "")));
            }
            else
            {
                // With exactly one Fachgebiet, messages carry no ordinal. A missing Code attribute
                // is reported. A present Code, even an empty string, goes to
                // EmergencyEnumerationListProvider.IsFieldId, which decides whether it is
                // accepted.
                if (theEmergency.Descendants("Fachgebiet").Count() == 1)
                {
                    if (theEmergency.Descendants("Fachgebiet").ElementAt(0).Attribute("Code") == null)
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          "Kenndaten - Fachgebiet fehlt. Bitte Fachgebiet setzen.",
                                          "")));
                    }
                    else if (EmergencyEnumerationListProvider.Instance.IsFieldId(theEmergency.Descendants("Fachgebiet").ElementAt(0).Attribute("Code").Value) == false)
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Fachgebiet ID '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Fachgebiet aus Liste setzen.",
                                                        theEmergency.Descendants("Fachgebiet").ElementAt(0).Attribute("Code").Value),
                                          "")));
                }
                else
                {
                    // With several Fachgebiet elements, each is checked in document order and the
                    // message shows its 1-based position; for example, a third element without
                    // Code yields "Identifikation des 3. Fachgebietes fehlt". Count and ElementAt
                    // re-enumerate the descendants on every pass. The tree is not changed inside
                    // the loop, so the positions stay stable.
                    for (Int32 aFieldIndex = 0; aFieldIndex < theEmergency.Descendants("Fachgebiet").Count(); aFieldIndex++)
                    {
                        if (theEmergency.Descendants("Fachgebiet").ElementAt(aFieldIndex).Attribute("Code") == null)
                        {
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Identifikation des {0}. Fachgebietes fehlt. Bitte Identifikation setzen.",
                                                            (aFieldIndex + 1)),
                                              "")));
                        }
                        else if (EmergencyEnumerationListProvider.Instance.IsFieldId(theEmergency.Descendants("Fachgebiet").ElementAt(aFieldIndex).Attribute("Code").Value) == false)
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Identifikation '{0}' des {1}. Fachgebietes ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Fachgebiet aus Liste setzen.",
                                                            theEmergency.Descendants("Fachgebiet").ElementAt(aFieldIndex).Attribute("Code").Value,
                                                            (aFieldIndex + 1)),
                                              "")));
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectIdentityDataBodyRegion(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the field of the identity of the body region of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectIdentityDataBodyRegion(XElement theEmergency,
                                                     XElement theErrors)
        {
            // Exactly one KoerperRegion is required anywhere below the root. Each stage returns on
            // failure, so this method adds at most one error. For example, two regions give the
            // "2-mal definiert" message, and neither region's Code is examined.
            if (theEmergency.Descendants("KoerperRegion").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kenndaten - Körperregion fehlt. Bitte Körperregion definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Descendants("KoerperRegion").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kenndaten - Körperregion ist {0}-mal definiert. Bitte nur eine Körperregion definieren. Verwenden Sie 'multiple' oder 'allgemein' wenn mehrere Körperregionen betroffen sind.",
                                                theEmergency.Descendants("KoerperRegion").Count().ToString()),
                                  "")));
                return;
            }
            // With exactly one region present, ElementAt(0) is that region. A missing Code
            // attribute and an unknown Code are reported with different messages, and the lookup
            // goes through IsBodyRegionId.
            if (theEmergency.Descendants("KoerperRegion").ElementAt(0).Attribute("Code") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kenndaten - Körperregion fehlt. Bitte Körperregion setzen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsBodyRegionId(theEmergency.Descendants("KoerperRegion").ElementAt(0).Attribute("Code").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Körperregion Identifikation '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Körperregion aus Liste setzen.",
                                                theEmergency.Descendants("KoerperRegion").ElementAt(0).Attribute("Code").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectBodyPartData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the body part data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectBodyPartData(XElement theEmergency,
                                                XElement theErrors)
        {
            // At least one KoerperTeil is required anywhere below the root. With none, a single
            // error is added and no per-part checks run.
            if (theEmergency.Descendants("KoerperTeil").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Körperteil fehlt. Bitte definieren Sie wenigstens ein Körperteil. Verwenden Sie 'allgemein' wenn kein spezielles Körperteil betroffen ist.",
                                  "")));
                return;
            }
            // For each body part, the Code, the Defect and the Organ children are checked
            // independently, so one part can contribute several errors in a single run.
            for (Int32 aIndex = 0; aIndex < theEmergency.Descendants("KoerperTeil").Count(); aIndex++)
            {
                // A missing Code and an exactly empty Code are treated alike. The hint "oder
                // Körperteil löschen" is appended only from the second part on, because aIndex >
                // 0. Index 0 yields "1." without the hint, and index 1 yields "2." with it, since
                // the first part must remain to satisfy the check above.
                if (theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Code") == null ||
                    theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Code").Value == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Körperteil des {0}. Körperteiles fehlt. Bitte Körperteil definieren{1}.",
                                                    (aIndex + 1),
                                                    (aIndex > 0) ? " oder Körperteil löschen" : ""),
                                      "")));
                }
                else
                {
                    // A non-empty Code is looked up with IsBodyPartId. The message quotes the
                    // rejected value and its 1-based position, again with the delete hint only
                    // from the second part on.
                    if (EmergencyEnumerationListProvider.Instance.IsBodyPartId(theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Code").Value) == false)
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Körperteil Identifikation '{0}' des {1}. Körperteiles ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Körperteil aus Liste setzen{2}.",
                                                        theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Code").Value,
                                                        (aIndex + 1),
                                                        (aIndex > 0) ? " oder Körperteil löschen" : ""),
                                          "")));
                    }
                }
                // Defect is checked by title through IsDefectTitle, not by ID. A missing Defect
                // and an exactly empty Defect are treated alike, and the ordinal and delete hint
                // follow the same rule as for Code.
                if (theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Defect") == null ||
                    theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Defect").Value == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Defekt des {0}. Körperteiles fehlt. Bitte Defekt definieren{1}.",
                                                    (aIndex + 1),
                                                    (aIndex > 0) ? " oder Körperteil löschen" : ""),
                                      "")));
                }
                else
                {
                    if (EmergencyEnumerationListProvider.Instance.IsDefectTitle(theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Defect").Value) == false)
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Defekt '{0}' des {1}. Körperteiles ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Defekt aus Liste setzen{2}.",
                                                        theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Attribute("Defect").Value,
                                                        (aIndex + 1),
                                                        (aIndex > 0) ? " oder Körperteil löschen" : ""),
                                          "")));
                    }
                }
                // Organs are direct children of the body part (Elements, not Descendants) and are
                // optional, so a part with no Organ raises nothing. Each organ stops at its first
                // problem through continue, so it adds at most one error. Messages give the organ
                // position, then the part position; for example, the second organ of the first
                // part reads "des 2. Organ des 1. Körperteiles".
                for (Int32 bIndex = 0; bIndex < theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Elements("Organ").Count(); bIndex++)
                {
                    if (theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Elements("Organ").ElementAt(bIndex).Attribute("Code") == null)
                       
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Identifikation des {0}. Organ des {1}. Körperteiles fehlt. Bitte Organ vollständig definieren oder Organ löschen.",
                                                        (bIndex + 1),
                                                        (aIndex + 1)),
                                          "")));
                        continue;
                    }
                    // Unlike the body part's own Code, the organ Code is trimmed before the empty
                    // test, so a whitespace-only value counts as missing and never reaches
                    // IsOrganId.
                    if (theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Elements("Organ").ElementAt(bIndex).Attribute("Code").Value.Trim() == "")
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Identifikation des {0}. Organ des {1}. Körperteiles fehlt. Bitte Organ Identifikation setzen oder Organ löschen.",
                                                        (bIndex + 1),
                                                        (aIndex + 1)),
                                          "")));
                        continue;
                    }
                    if (EmergencyEnumerationListProvider.Instance.IsOrganId(theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Elements("Organ").ElementAt(bIndex).Attribute("Code").Value) == false)
                    {
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Identifikation '{0}' des {1}. Organ des {2}. Körperteiles ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Organ Identifikation aus Liste setzen oder Organ löschen.",
                                                        theEmergency.Descendants("KoerperTeil").ElementAt(aIndex).Elements("Organ").ElementAt(bIndex).Attribute("Code").Value,
                                                        (bIndex + 1),
                                                        (aIndex + 1)),
                                          "")));
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectPatientData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the patient data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectPatientData(XElement theEmergency,
                                               XElement theErrors)
        {
            // Befund must be a direct child of the root. When it is absent, one error is added and
            // all finding sub-checks are skipped, because each of them reads Befund without a null
            // test.
            if (theEmergency.Element("Befund") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Patient - Befund fehlt. Bitte Befund definieren.",
                                  "")));
            }
            else
            {
                // The four finding sections run in order (consciousness, respiration, circulation,
                // then suspected diagnosis with diseases and injuries). Each section guards its
                // own container and adds errors only for itself.
                InspectConsciousnessData(theEmergency,
                                         theErrors);
                InspectRespirationData(theEmergency,
                                       theErrors);
                InspectCirculationData(theEmergency,
                              theErrors);
                InspectFindingsData(theEmergency,
                                    theErrors);
            }
            // The Patient and Mime test is independent of the Befund result, so a case can report
            // both a missing Befund and a missing patient. When Patient or its Mime child is
            // absent, the actor checks are skipped, because they all read Patient/Mime directly.
            if (theEmergency.Element("Patient") == null ||
                theEmergency.Element("Patient").Element("Mime") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Patient - Patient fehlt. Bitte Patient definieren.",
                                  "")));
                return;
            }
            InspectActorData(theEmergency,
                             theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectConsciousnessData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the consciousness data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectConsciousnessData(XElement theEmergency,
                                                     XElement theErrors)
        {
            // Without Bewusstsein one error is added and its three fields are not examined.
            // Otherwise state, pain and pupils are all checked, each adding its own errors.
            if (theEmergency.Element("Befund").Element("Bewusstsein") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Patient - Bewusstsein fehlt. Bitte Bewusstsein definieren.",
                                  "")));
                return;
            }
            InspectConsciousnessStateData(theEmergency,
                                          theErrors);
            InspectConsciousnessPainData(theEmergency,
                                         theErrors);
            InspectConsciousnessPupillaData(theEmergency,
                                            theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectConsciousnessStateData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the state data of patient consciousness of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectConsciousnessStateData(XElement theEmergency,
                                                  XElement theErrors)
        {
            // Single-value fields in this class share one pattern: none present asks to define it;
            // more than one reports the count; exactly one but blank after trimming asks to set
            // it; otherwise the text is looked up in a list, where a list exists. Each stage
            // returns, so a field adds at most one error. Element("Lage") below is safe, because
            // exactly one exists by then.
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Lage").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Lage fehlt. Bitte Lage definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Lage").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Bewusstsein - Lage ist {0}-mal definiert. Bitte nur eine Lage definieren.",
                                                theEmergency.Element("Befund").Element("Bewusstsein").Elements("Lage").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Element("Lage").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Lage fehlt. Bitte Lage setzen.",
                                  "")));
                return;
            }
            // The lookup receives the untrimmed text. A value with leading or trailing spaces
            // passes the blank test but is handed to IsConsciousnessStateId with those spaces
            // intact.
            if (EmergencyEnumerationListProvider.Instance.IsConsciousnessStateId(theEmergency.Element("Befund").Element("Bewusstsein").Element("Lage").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Bewusstsein - Lage '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Lage aus Liste setzen.",
                                                theEmergency.Element("Befund").Element("Bewusstsein").Element("Lage").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectConsciousnessPainData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the pain data of patient consciousness of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectConsciousnessPainData(XElement theEmergency,
                                                         XElement theErrors)
        {
            // Schmerzen follows the same four-stage pattern and is looked up with
            // IsConsciousnessPainId; for example, two Schmerzen elements give "2-mal definiert"
            // and stop there.
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Schmerzen").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Schmerzen fehlt. Bitte Schmerzen definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Schmerzen").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Bewusstsein - Schmerzen ist {0}-mal definiert. Bitte Schmerzen nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Bewusstsein").Elements("Schmerzen").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Element("Schmerzen").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Schmerzen fehlt. Bitte Schmerzen setzen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsConsciousnessPainId(theEmergency.Element("Befund").Element("Bewusstsein").Element("Schmerzen").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Bewusstsein - Schmerzen '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Schmerzen aus Liste setzen.",
                                                theEmergency.Element("Befund").Element("Bewusstsein").Element("Schmerzen").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectConsciousnessPupillaData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the pupilla finding data of patient consciousness of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectConsciousnessPupillaData(XElement theEmergency,
                                                            XElement theErrors)
        {
            // Pupillen must occur exactly once and be non-blank, but its text is not looked up in
            // any list, so a placeholder such as the default "-" passes.
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Pupillen").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Pupillen fehlt. Bitte Pupillen definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Elements("Pupillen").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Bewusstsein - Pupillen ist {0}-mal definiert. Bitte Pupillen nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Bewusstsein").Elements("Pupillen").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Bewusstsein").Element("Pupillen").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Bewusstsein - Pupillen fehlt. Bitte Pupillen setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRespirationData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the respiration data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRespirationData(XElement theEmergency,
                                                   XElement theErrors)
        {
            // Without Atmung one error is added and its two fields are skipped. Otherwise Lage and
            // Frequenz are both checked.
            if (theEmergency.Element("Befund").Element("Atmung") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Patient - Atmung fehlt. Bitte Atmung definieren.",
                                  "")));
                return;
            }
            InspectRespirationStateData(theEmergency,
                                        theErrors);
            InspectRespirationFrequencyData(theEmergency,
                                            theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectRespirationStateData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the state data of patient respiration of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRespirationStateData(XElement theEmergency,
                                                        XElement theErrors)
        {
            // Lage under Atmung is looked up with IsRespirationStateId, a different list from the
            // one used for Lage under Bewusstsein or Kreislauf, even though the element name is
            // the same.
            if (theEmergency.Element("Befund").Element("Atmung").Elements("Lage").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Atmung - Lage fehlt. Bitte Lage definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Atmung").Elements("Lage").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Atmung - Lage ist {0}-mal definiert. Bitte Lage nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Atmung").Elements("Lage").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Atmung").Element("Lage").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Atmung - Lage fehlt. Bitte Lage setzen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsRespirationStateId(theEmergency.Element("Befund").Element("Atmung").Element("Lage").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Atmung - Lage '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Lage aus Liste setzen.",
                                                theEmergency.Element("Befund").Element("Atmung").Element("Lage").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRespirationFrequencyData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the frequency data of patient respiration of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRespirationFrequencyData(XElement theEmergency,
                                                            XElement theErrors)
        {
            // Frequenz must occur once and be non-blank. It is not parsed as a number, so "-" or
            // any free text is accepted.
            if (theEmergency.Element("Befund").Element("Atmung").Elements("Frequenz").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Atmung - Frequenz fehlt. Bitte Frequenz definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Atmung").Elements("Frequenz").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Atmung - Frequenz ist {0}-mal definiert. Bitte Frequenz nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Atmung").Elements("Frequenz").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Atmung").Element("Frequenz").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Atmung - Frequenz fehlt. Bitte Frequenz setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the circulation data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationData(XElement theEmergency,
                                                   XElement theErrors)
        {
            // Without Kreislauf one error is added. Otherwise all seven field checks run, so this
            // section alone can add up to seven errors.
            if (theEmergency.Element("Befund").Element("Kreislauf") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Patient - Kreislauf fehlt. Bitte Kreislauf definieren.",
                                  "")));
                return;
            }
            InspectCirculationStateData(theEmergency,
                                        theErrors);
            InspectCirculationFrequencyData(theEmergency,
                                            theErrors);
            InspectCirculationRhythmusData(theEmergency,
                                           theErrors);
            InspectCirculationPressureData(theEmergency,
                                           theErrors);
            InspectCirculationOxygenConcentrationData(theEmergency,
                                                      theErrors);
            InspectCirculationBloodSugarData(theEmergency,
                                             theErrors);
            InspectCirculationTemperatureData(theEmergency,
                                              theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationStateData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the state data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationStateData(XElement theEmergency,
                                                        XElement theErrors)
        {
            // Kreislauf Lage is looked up with IsCirculationStateId after the count and blank
            // stages.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Lage").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Lage fehlt. Bitte Lage definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Lage").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Lage ist {0}-mal definiert. Bitte Lage nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Lage").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Lage").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Lage fehlt. Bitte Lage setzen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsCirculationStateId(theEmergency.Element("Befund").Element("Kreislauf").Element("Lage").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Lage '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Lage aus Liste setzen.",
                                                          theEmergency.Element("Befund").Element("Kreislauf").Element("Lage").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationFrequencyData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the frequency data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationFrequencyData(XElement theEmergency,
                                                            XElement theErrors)
        {
            // Circulation Frequenz has the count and blank stages only and no list lookup.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Frequenz").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Frequenz fehlt. Bitte Frequenz definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Frequenz").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Frequenz ist {0}-mal definiert. Bitte Frequenz nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Frequenz").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Frequenz").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Frequenz fehlt. Bitte Frequenz setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationRhythmusData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the rhythmus data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationRhythmusData(XElement theEmergency,
                                                           XElement theErrors)
        {
            // Rhythmus is the second circulation field with a list lookup, through
            // IsCirculationRhythmusId.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Rhythmus").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Rhythmus fehlt. Bitte Rhythmus definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Rhythmus").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Rhythmus ist {0}-mal definiert. Bitte Rhythmus nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Rhythmus").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Rhythmus").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Rhythmus fehlt. Bitte Rhythmus setzen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsCirculationRhythmusId(theEmergency.Element("Befund").Element("Kreislauf").Element("Rhythmus").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Rhythmus '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Rhythmus aus Liste setzen.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Element("Rhythmus").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationPressureData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the pressure data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationPressureData(XElement theEmergency,
                                                           XElement theErrors)
        {
            // Blutdruck is free text: it must occur exactly once and be non-blank, and its value
            // is neither parsed nor looked up.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutdruck").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Blutdruck fehlt. Bitte Blutdruck definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutdruck").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Blutdruck ist {0}-mal definiert. Bitte Blutdruck nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutdruck").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Blutdruck").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Lage Blutdruck. Bitte Blutdruck setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationOxygenConcentrationData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the oxygen concentration data of
        /// patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationOxygenConcentrationData(XElement theEmergency,
                                                                      XElement theErrors)
        {
            // Blutsauerstoff is free text with the count and blank stages only.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutsauerstoff").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Blutsauerstoff fehlt. Bitte Blutsauerstoff definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutsauerstoff").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Blutsauerstoff ist {0}-mal definiert. Bitte Blutsauerstoff nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutsauerstoff").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Blutsauerstoff").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Blutsauerstoff fehlt. Bitte Blutsauerstoff setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationBloodSugarData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the blood sugar data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationBloodSugarData(XElement theEmergency,
                                                             XElement theErrors)
        {
            // Blutzucker is free text with the count and blank stages only.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutzucker").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Blutzucker fehlt. Bitte Blutzucker definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutzucker").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Blutzucker ist {0}-mal definiert. Bitte Blutzucker nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Blutzucker").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Blutzucker").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Blutzucker fehlt. Bitte Blutzucker setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectCirculationTemperatureData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the temperature data of patient circulation of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectCirculationTemperatureData(XElement theEmergency,
                                                                      XElement theErrors)
        {
            // Temperatur is free text with the count and blank stages only; it is not parsed as a
            // number.
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Temperatur").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Temperatur fehlt. Bitte Temperatur definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Elements("Temperatur").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Kreislauf - Temperatur ist {0}-mal definiert. Bitte Temperatur nur einmal definieren.",
                                                theEmergency.Element("Befund").Element("Kreislauf").Elements("Temperatur").Count().ToString()),
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Element("Kreislauf").Element("Temperatur").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Kreislauf - Temperatur fehlt. Bitte Lage setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectFindingsData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the findings data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectFindingsData(XElement theEmergency,
                                                XElement theErrors)
        {
            // The suspected diagnosis is checked first and regardless of whether diseases or
            // injuries exist, so its error can appear together with the one below.
            InspectReannouncementData(theEmergency,
                                      theErrors);
            // At least one of Erkrankungen or Verletzungen must be a direct child of Befund. With
            // neither, a single error is added. When only one exists, the other's inspector finds
            // its container null and returns silently.
            if (theEmergency.Element("Befund").Element("Erkrankungen") == null &&
                theEmergency.Element("Befund").Element("Verletzungen") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Erkrankungen/Verletzungen fehlt. Bitte Erkrankungen und/oder Verletzungen definieren.",
                                  "")));
                return;
            }
            InspectDiseasesData(theEmergency,
                                theErrors);
            InspectInjurysData(theEmergency,
                               theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectReannouncementData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the reannouncement data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectReannouncementData(XElement theEmergency,
                                                      XElement theErrors)
        {
            // VerdachtsDiagnose is an attribute of Befund. A missing attribute and a value that is
            // blank after trimming get different messages.
            if (theEmergency.Element("Befund").Attribute("VerdachtsDiagnose") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Verdachtsdiagnose fehlt. Bitte Verdachtsdiagnose definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Befund").Attribute("VerdachtsDiagnose").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Verdachtsdiagnose fehlt. Bitte Verdachtsdiagnose setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectDiseasesData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the diseases data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectDiseasesData(XElement theEmergency,
                                                XElement theErrors)
        {
            // Element returns the first match, so null here means there are no Erkrankungen at
            // all. That is acceptable, because the check above has already ensured that
            // Verletzungen exists in that case.
            if (theEmergency.Element("Befund").Element("Erkrankungen") == null)
                return;

            // More than one Erkrankungen element is reported with its count. The sub-checks are
            // then skipped, because they read only the first element through Element.
            if (theEmergency.Element("Befund").Elements("Erkrankungen").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Befund - Erkrankungen ist {0}-mal definiert. Bitte Erkrankungen nur einmal definieren.",
                                                theEmergency.Element("Befund").Elements("Erkrankungen").Count().ToString()),
                                  "")));
                return;
            }
            // Statements, infection and intoxication are checked independently, so each can add
            // its own errors.
            InspectDiseasesStatementData(theEmergency,
                                         theErrors);
            InspectDiseasesInfectionData(theEmergency,
                                         theErrors);
            InspectDiseasesIntoxicationData(theEmergency,
                                            theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectDiseasesStatementData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the statement of diseases data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectDiseasesStatementData(XElement theEmergency, XElement theErrors)
        {
            // At least one Aussage is required. Each Aussage needs a Titel attribute that is not
            // blank after trimming, and continue moves on after the first problem of each
            // statement; for example, a second Aussage without Titel gives "Text der 2. Aussage".
            // The Titel text is not looked up in any list.
            if (theEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Aussage Erkrankungen fehlt. Bitte mindestens eine Aussage definieren.",
                                  "")));
                return;
            }
            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").Count(); aIndex++)
            {
                if (theEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").ElementAt(aIndex).Attribute("Titel") == null)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text der {0}. Aussage Befund - Erkrankungen fehlt. Bitte Text definieren.",
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
                if (theEmergency.Element("Befund").Element("Erkrankungen").Elements("Aussage").ElementAt(aIndex).Attribute("Titel").Value.Trim() == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text der {0}. Aussage Befund - Erkrankungen fehlt. Bitte Text setzen oder löschen.",
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
            }
        }

        /// <summary>
        /// The private function <see cref="InspectDiseasesInfectionData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the infection data of diseases of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectDiseasesInfectionData(XElement theEmergency, XElement theErrors)
        {
            // Infektion is optional. When the attribute exists, it must be non-blank after
            // trimming and accepted by IsInfectionId.
            if (theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion") == null)
                return;

            if (theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Infektion fehlt. Bitte Infektion setzen oder löschen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsInfectionId(theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Befund - Infektion '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Infektion aus Liste setzen.",           theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Infektion").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectDiseasesIntoxicationData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the intoxication data of diseases of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectDiseasesIntoxicationData(XElement theEmergency, XElement theErrors)
        {
            // Vergiftung is optional and handled like Infektion, but looked up with
            // IsIntoxicationId.
            if (theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung") == null)
                return;

            if (theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Vergiftung fehlt. Bitte Vergiftung setzen oder löschen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsIntoxicationId(theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Befund - Vergiftung '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Vergiftung aus Liste setzen.",           theEmergency.Element("Befund").Element("Erkrankungen").Attribute("Vergiftung").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectInjurysData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the injurys data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectInjurysData(XElement theEmergency,
                                               XElement theErrors)
        {
            // Verletzungen is optional here for the same reason as Erkrankungen above: the
            // findings check already demanded at least one of the two.
            if (theEmergency.Element("Befund").Element("Verletzungen") == null)
                return;

            // Duplicate Verletzungen elements are reported with their count, and the sub-checks
            // are skipped, because they read only the first element.
            if (theEmergency.Element("Befund").Elements("Verletzungen").Count() > 1)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Befund - Verletzungen ist {0}-mal definiert. Bitte Verletzungen nur einmal definieren.",
                                                theEmergency.Element("Befund").Elements("Verletzungen").Count().ToString()),
                                  "")));
                return;
            }
            InspectInjurysStatementData(theEmergency,
                                        theErrors);
            InspectInjurysFractureData(theEmergency,
                                       theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectInjurysStatementData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the statement data of injurys of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectInjurysStatementData(XElement theEmergency, XElement theErrors)
        {
            // Injury statements follow the same rules as disease statements: at least one Aussage,
            // and each with a non-blank Titel, reported by 1-based position.
            if (theEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Aussage Verletzungen fehlt. Bitte mindestens eine Aussage definieren.",
                                  "")));
                return;
            }
            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").Count(); aIndex++)
            {
                if (theEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").ElementAt(aIndex).Attribute("Titel") == null)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text der {0}. Aussage Befund - Verletzungen fehlt. Bitte Text definieren.",
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
                if (theEmergency.Element("Befund").Element("Verletzungen").Elements("Aussage").ElementAt(aIndex).Attribute("Titel").Value.Trim() == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text der {0}. Aussage Befund - Verletzungen fehlt. Bitte Text setzen oder löschen.",
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectInjurysFractureData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the fracture data of injurys of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectInjurysFractureData(XElement theEmergency, XElement theErrors)
        {
            // Fraktur is optional. When present, it must be non-blank after trimming and accepted
            // by IsFractureId.
            if (theEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur") == null)
                return;

            if (theEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Befund - Fraktur fehlt. Bitte Fraktur setzen oder löschen.",
                                  "")));
                return;
            }
            if (EmergencyEnumerationListProvider.Instance.IsFractureId(theEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Befund - Fraktur '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Fraktur aus Liste setzen.", theEmergency.Element("Befund").Element("Verletzungen").Attribute("Fraktur").Value),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectActorData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor data of person data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorData(XElement theEmergency,
                                             XElement theErrors)
        {
            // All five actor checks run in order (person, age, sex, role, make-up), and messages
            // appear in that order. Each relies on Patient/Mime existing, which InspectPatientData
            // ensures before calling this method.
            InspectActorPersonData(theEmergency,
                                   theErrors);
            InspectActorAgeData(theEmergency,
                                theErrors);
            InspectActorSexData(theEmergency,
                                theErrors);
            InspectActorRoleData(theEmergency,
                                 theErrors);
            InspectActorMakeUpData(theEmergency,
                                   theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectActorPersonData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor person data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorPersonData(XElement theEmergency, XElement theErrors)
        {
            // The person is read from the Rolle attribute of Mime, while InspectActorRoleData
            // reads a child element also named Rolle. These are separate nodes, and both are
            // required. A missing attribute and an exactly empty one get different messages.
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Rolle") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Person fehlt. Bitte Person definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Rolle").Value == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Person fehlt. Bitte Person oder 'Patient' definieren.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectActorAgeData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor age data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorAgeData(XElement theEmergency, XElement theErrors)
        {
            // Alter is an attribute of Mime. Any non-empty text passes; it is not parsed as a
            // number, and the message suggests "-" as a placeholder for an unspecified age.
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Alter") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Alter fehlt. Bitte Alter definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Alter").Value == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Alter fehlt. Bitte Alter oder '-' setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectActorSexData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor sex data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorSexData(XElement theEmergency, XElement theErrors)
        {
            // Geschlecht is an attribute of Mime with the same missing and exactly-empty stages;
            // its value is not checked against any list.
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Geschlecht") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Geschlecht fehlt. Bitte Alter definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Patient").Element("Mime").Attribute("Geschlecht").Value == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Geschlecht fehlt. Bitte Geschlecht oder '-' setzen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectActorMakeUpData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor make-up data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorMakeUpData(XElement theEmergency, XElement theErrors)
        {
            // Darstellung is optional. When present, it needs at least one Anweisung, and every
            // Anweisung must carry a Titel attribute.
            if (theEmergency.Element("Patient").Element("Mime").Element("Darstellung") == null)
                return;

            if (theEmergency.Element("Patient").Element("Mime").Element("Darstellung").Elements("Anweisung").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Darstellung enthält keine Anweisungen. Bitte Darstellung vollständig definieren oder löschen.",
                                  "")));
                return;
            }
            // Completeness compares the total number of Anweisung elements with the number that
            // have a Titel attribute. For example, 3 elements with 2 titled gives 3 ≠ 2 and one
            // error, however many are untitled. A Titel of "" counts as present.
            if (theEmergency.Element("Patient").Element("Mime").Element("Darstellung").Elements("Anweisung").Count() !=
                theEmergency.Element("Patient").Element("Mime").Element("Darstellung").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Count())
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Darstellung enthält unvollständige Anweisungen. Bitte Darstellung vervollständigen.",
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectActorRoleData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the actor role data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectActorRoleData(XElement theEmergency, XElement theErrors)
        {
            // Unlike Darstellung, the Rolle child element is required, and each of its stages
            // returns, so this method adds at most one error.
            if (theEmergency.Element("Patient").Element("Mime").Element("Rolle") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Rolle fehlt. Bitte Rolle definieren.",
                                  "")));
                return;
            }
            if (theEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Rolle enthält keine Anweisungen. Bitte Rolle vollständig definieren.",
                                  "")));
                return;
            }
            // Same count comparison as for Darstellung: every Anweisung under Rolle must carry a
            // Titel attribute.
            if (theEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").Count() !=
                theEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").Where(aStatement => aStatement.Attribute("Titel") != null).Count())
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Mime - Rolle enthält unvollständige Anweisungen. Bitte Rolle vervollständigen.",
                                  "")));
                return;
            }
            // This line runs only after every Anweisung has been shown to have a Titel, so First()
            // and Attribute("Titel") cannot be null here.
            String aOuting = theEmergency.Element("Patient").Element("Mime").Element("Rolle").Elements("Anweisung").First().Attribute("Titel").Value;
            // The first instruction must be exactly "steht", "sitzt" or "liegt". The comparison is
            // ordinal and case-sensitive, so "Liegt" or " liegt" with a leading space is rejected
            // and quoted in the message.
            if (aOuting != "steht" && aOuting != "sitzt" && aOuting != "liegt")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("1. Anweisung Mime - Rolle '{0}' ist nicht 'steht', 'sitzt' oder 'liegt'. Bitte 'steht', 'sitzt' oder 'liegt' als 1. Anweisung setzten (Schlüsselanweisung 'Position des Patienten vor Ort').",
                                                aOuting),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectMaterialData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the material data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectMaterialData(XElement theEmergency, XElement theErrors)
        {
            // Material is optional. When present, its three subsections (equipment, props and
            // make-up items) are each optional too and are checked independently.
            if (theEmergency.Element("Material") == null)
                return;

            InspectEquipmentData(theEmergency,
                                 theErrors);
            InspectRequisiteData(theEmergency,
                                 theErrors);
            InspectMakeUpData(theEmergency,
                              theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectEquipmentData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the equipment data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectEquipmentData(XElement theEmergency, XElement theErrors)
        {
            if (theEmergency.Element("Material").Element("Ausruestung") == null)
                return;

            // Each Gegenstand under Ausruestung needs a Qualifikation accepted by
            // IsQualificaitonId. Without one, or with an unknown one, the item's Titel is not
            // examined, because continue skips to the next item.
            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").Count(); aIndex++)
            {
                if (theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").ElementAt(aIndex).Attribute("Qualifikation") == null)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Qualifikation des {0}. Gegenstand Material - Requisiten fehlt. Bitte Qualifikation definieren.",
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
                // The qualification is read once here and reused for the lookup and for the three
                // dispatch tests below.
                String aQualification = theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").ElementAt(aIndex).Attribute("Qualifikation").Value;
                if (EmergencyEnumerationListProvider.Instance.IsQualificaitonId(aQualification) == false)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Qualifikation '{0}' des {1}. Gegenstand Material - Requisiten ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Qualifikation 'EH', 'San' oder 'RD' setzten.",
                                                        aQualification,
                                                        (aIndex + 1)),
                                      "")));
                    continue;
                }
                // Dispatch uses exact string matches. A qualification that IsQualificaitonId
                // accepts but that is not EH, San or RD triggers none of the three Titel checks.
                // The three values differ, so at most one branch runs per item.
                if (aQualification == "EH")
                    InspectEquipmentEhData(theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").ElementAt(aIndex),
                                                aIndex,
                                                theErrors);
                if (aQualification == "San")
                    InspectEquipmentSanData(theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").ElementAt(aIndex),
                                                 aIndex,
                                                 theErrors);
                if (aQualification == "RD")
                    InspectEquipmentRdData(theEmergency.Element("Material").Element("Ausruestung").Elements("Gegenstand").ElementAt(aIndex),
                                                aIndex,
                                                theErrors);
            }
        }
        /// <summary>
        /// The private function <see cref="InspectEquipmentEhData(System.Xml.Linq.XElement, System.Int32, System.Xml.Linq.XElement)"/>
        /// inspects the equipment data of Erste-Hilfe of an LINQ XML-Element 'Ausruestung'.
        /// </summary>
        private static void InspectEquipmentEhData(XElement theObject, Int32 theIndex, XElement theErrors)
        {
            // The equipment Titel must exist and be non-blank after trimming. theIndex is 0-based,
            // so the message shows theIndex + 1; for example, index 0 is reported as "1.
            // Gegenstand".
            if (theObject.Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Erste-Hilfe (EH) fehlt. Bitte Text definieren.", (theIndex + 1)),
                                  "")));
                return;
            }
            if (theObject.Attribute("Titel").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Erste-Hilfe (EH) fehlt. Bitte Text setzen oder löschen.", (theIndex + 1)),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectEquipmentSanData(System.Xml.Linq.XElement, System.Int32, System.Xml.Linq.XElement)"/>
        /// inspects the equipment data of Sanitätsdienst of an LINQ XML-Element 'Ausruestung'.
        /// </summary>
        private static void InspectEquipmentSanData(XElement theObject, Int32 theIndex, XElement theErrors)
        {
            // Same Titel rule as the EH check, differing only in the qualification name inside the
            // messages.
            if (theObject.Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Sanitätsdienst (San) fehlt. Bitte Text definieren.",
                                                (theIndex + 1)),
                                  "")));
                return;
            }
            if (theObject.Attribute("Titel").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Sanitätsdienst (San) fehlt. Bitte Text setzen oder löschen.",
                                                (theIndex + 1)),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectEquipmentRdData(System.Xml.Linq.XElement, System.Int32, System.Xml.Linq.XElement)"/>
        /// inspects the equipment data of Rettungsdienst of an LINQ XML-Element 'Ausruestung'.
        /// </summary>
        private static void InspectEquipmentRdData(XElement theObject, Int32 theIndex, XElement theErrors)
        {
            // Same Titel rule again, for items qualified RD.
            if (theObject.Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Rettungsdienst (RD) fehlt. Bitte Text definieren.",
                                                (theIndex + 1)),
                                  "")));
                return;
            }
            if (theObject.Attribute("Titel").Value.Trim() == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text des {0}. Gegenstand Material - Ausrüstung Rettungsdienst (RD) fehlt. Bitte Text setzen oder löschen.",
                                                (theIndex + 1)),
                                  "")));
                return;
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRequisiteData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the requisite data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRequisiteData(XElement theEmergency, XElement theErrors)
        {
            // Requisiten is optional, and an empty Requisiten raises no error. Each Gegenstand
            // needs a Titel that is non-blank after trimming, and no qualification is involved.
            if (theEmergency.Element("Material").Element("Requisiten") == null)
                return;

            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Material").Element("Requisiten").Elements("Gegenstand").Count(); aIndex++)
            {
                if (theEmergency.Element("Material").Element("Requisiten").Elements("Gegenstand").ElementAt(aIndex).Attribute("Titel") == null)
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text des {0}. Gegenstand Material - Requisiten fehlt. Bitte Text definieren.",
                                                    (aIndex + 1)),
                                      "")));
                else
                {
                    // Whitespace-only titles count as missing here because the value is trimmed
                    // before the empty test.
                    if (theEmergency.Element("Material").Element("Requisiten").Elements("Gegenstand").ElementAt(aIndex).Attribute("Titel").Value.Trim() == "")
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Text des {0}. Gegenstand Material - Requisiten fehlt. Bitte Text setzen oder löschen.",
                                                        (aIndex + 1)),
                                          "")));
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectMakeUpData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the make-up data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectMakeUpData(XElement theEmergency, XElement theErrors)
        {
            // RUD follows the same rules as Requisiten, and its messages name it as
            // Notfalldarstellung.
            if (theEmergency.Element("Material").Element("RUD") == null)
                return;

            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Material").Element("RUD").Elements("Gegenstand").Count(); aIndex++)
            {
                if (theEmergency.Element("Material").Element("RUD").Elements("Gegenstand").ElementAt(aIndex).Attribute("Titel") == null)
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text des {0}. Gegenstand Material - Notfalldarstellung fehlt. Bitte Text definieren.",
                                                    (aIndex + 1)),
                                      "")));
                else
                {
                    if (theEmergency.Element("Material").Element("RUD").Elements("Gegenstand").ElementAt(aIndex).Attribute("Titel").Value.Trim() == "")
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Text des {0}. Gegenstand Material - Notfalldarstellung fehlt. Bitte Text setzen oder löschen.",
                                                        (aIndex + 1)),
                                          "")));
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectTreatmentData(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the treatment data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectTreatmentData(XElement theEmergency, String theEditMode, XElement theErrors)
        {
            // Massnahmen is required. When it is absent, one error is added and both position and
            // aid checks are skipped, because each reads Massnahmen without a null test.
            if (theEmergency.Element("Massnahmen") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Maßnahmen fehlen. Bitte definieren Sie Lagerung und Hilfeleistungen.",
                                  "")));
                return;
            }
            InspectPositionData(theEmergency,
                                theEditMode,
                                theErrors);
            InspectMedicalAidData(theEmergency,
                       theEditMode,
                       theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectPositionData(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the position data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectPositionData(XElement theEmergency, String theEditMode, XElement theErrors)
        {
            // The else-if chain adds at most one Titel-related error for Lagerung: missing
            // element, missing attribute, exactly empty value, or a title that
            // PositionProvider.IsPositionTitle does not accept.
            if (theEmergency.Element("Massnahmen").Element("Lagerung") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Lagerung fehlt. Bitte Titel definieren.",
                                  "")));
            }
            else if (theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Lagerung - Titel fehlt. Bitte Titel definieren.",
                                  "")));
            }
            else if (theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel").Value == "")
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Lagerung - Titel fehlt. Bitte Titel setzen.",
                                  "")));
            }
            else if (PositionProvider.Instance.IsPositionTitle(theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel").Value) == false)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Lagerung - Titel '{0}' ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Titel aus Liste setzen.",
                                                theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Titel").Value),
                                  "")));
            }
            // The Bild attribute is checked only when the edit mode is null and Lagerung exists.
            // IsGood passes "New", so it never reaches this check. The returns below end only this
            // method.
            if (theEditMode == null &&
                theEmergency.Element("Massnahmen").Element("Lagerung") != null)
            {
                if (theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Bild") == null)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      "Lagerung - Bild fehlt. Bitte Bild definieren.",
                                      "")));
                    return;
                }
                if (theEmergency.Element("Massnahmen").Element("Lagerung").Attribute("Bild").Value == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      "Lagerung - Bild fehlt. Bitte Bild ergänzen.",
                                      "")));
                    return;
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectMedicalAidData(System.Xml.Linq.XElement, System.String, System.Xml.Linq.XElement)"/>
        /// inspects the medical aid data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectMedicalAidData(XElement theEmergency, String theEditMode, XElement theErrors)
        {
            // At least one Massnahme must be a direct child of Massnahmen. With none, one error is
            // added and the per-measure loop is skipped.
            if (theEmergency.Element("Massnahmen").Elements("Massnahme").Count() == 0)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Hilfeleistungen fehlen. Bitte definieren Sie die notwendigen Hilfeleistungen.",
                                  "")));
                return;
            }
            for (Int32 aIndex = 0; aIndex < theEmergency.Element("Massnahmen").Elements("Massnahme").Count(); aIndex++)
            {
                // The three-argument call with an Int32 index resolves to the per-measure overload
                // below, not back to this method, because the second parameter's type selects the
                // overload.
                InspectMedicalAidData(theEmergency.Element("Massnahmen").Elements("Massnahme").ElementAt(aIndex),
                                      aIndex,
                                      theErrors);
            }
        }
        /// <summary>
        /// The private function <see cref="InspectMedicalAidData(System.Xml.Linq.XElement, System.Int32, System.Xml.Linq.XElement)"/>
        /// inspects the medical aid data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectMedicalAidData(XElement theMeasure, Int32 theIndex, XElement theErrors)
        {
            // Titel and Qualifikation are checked independently, so one measure can add two
            // errors. For example, a first measure with neither attribute yields both the text and
            // the qualification message, each naming "1. Hilfeleistung".
            if (theMeasure.Attribute("Titel") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Text der {0}. Hilfeleistung Maßnahmen fehlt. Bitte Text definieren.", (theIndex + 1)),
                                  "")));
            }
            else
            {
                if (theMeasure.Attribute("Titel").Value.Trim() == "")
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Text der {0}. Hilfeleistung Maßnahmen fehlt. Bitte Text setzen oder löschen.", (theIndex + 1)),
                                      "")));
                }
            }
            if (theMeasure.Attribute("Qualifikation") == null)
            {
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  String.Format("Qualifikation der {0}. Hilfeleistung Maßnahmen fehlt. Bitte Qualifikation definieren.", (theIndex + 1)),
                                  "")));
            }
            else
            {
                // Any qualification that IsQualificaitonId accepts passes here. The values EH, San
                // and RD appear only in the message text and are not compared in this method.
                String aQualification = theMeasure.Attribute("Qualifikation").Value;
                if (EmergencyEnumerationListProvider.Instance.IsQualificaitonId(aQualification) == false)
                {
                    theErrors.Add(new XElement("Error",
                        String.Format("{0}{1}",
                                      String.Format("Qualifikation '{0}' der {1}. Hilfeleistung Maßnahmen ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Qualifikation 'EH', 'San' oder 'RD' setzten.", aQualification, (theIndex + 1)),
                                      "")));
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRemarkData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the remark data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRemarkData(XElement theEmergency, XElement theErrors)
        {
            // The three remark containers are optional and are checked in this order: notes,
            // glossary, abbreviations.
            InspectRemarkNotesData(theEmergency,
                                   theErrors);
            InspectRemarkGlossaryData(theEmergency,
                                      theErrors);
            InspectRemarkAbbreviationsData(theEmergency,
                                 theErrors);
        }
        /// <summary>
        /// The private function <see cref="InspectRemarkNotesData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the remark notes data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRemarkNotesData(XElement theEmergency, XElement theErrors)
        {
            // Anmerkungen is optional. When present, it must contain at least one Anmerkung,
            // otherwise the user is asked to add one or delete the container.
            if (theEmergency.Element("Anmerkungen") == null)
                return;

            if (theEmergency.Element("Anmerkungen").Elements("Anmerkung").Count() == 0)
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Anmerkungen fehlen. Bitte mindestens eine Anmerkung definieren oder Anmerkungen löschen.",
                                  "")));
            else
            {
                // Each Anmerkung needs a Titel attribute whose text IsNoteTitle accepts. An empty
                // Titel is not filtered out first; it is handed to the list lookup like any other
                // text.
                for (Int32 aIndex = 0; aIndex < theEmergency.Element("Anmerkungen").Elements("Anmerkung").Count(); aIndex++)
                {
                    if (theEmergency.Element("Anmerkungen").Elements("Anmerkung").ElementAt(aIndex).Attribute("Titel") == null)
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Text der {0}. Anmerkung fehlt. Bitte Text definieren oder Anmerkung löschen.",
                                                        (aIndex + 1)),
                                          "")));
                    else
                    {
                        String aText = theEmergency.Element("Anmerkungen").Elements("Anmerkung").ElementAt(aIndex).Attribute("Titel").Value;
                        if (EmergencyEnumerationListProvider.Instance.IsNoteTitle(aText) == false)
                        {
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Text '{0}' der {1}. Anmerkung ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Text aus Liste setzen oder Anmerkung löschen.",
                                                            aText,
                                                            (aIndex + 1)),
                                              "")));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRemarkGlossaryData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the remark glossary data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRemarkGlossaryData(XElement theEmergency, XElement theErrors)
        {
            // Glossar is optional. When present, it needs at least one Begriff.
            if (theEmergency.Element("Glossar") == null)
                return;

            if (theEmergency.Element("Glossar").Elements("Begriff").Count() == 0)
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Begriffe Glossar fehlen. Bitte mindestens einen Begriffe definieren oder Glossar löschen.",
                                  "")));
            else
            {
                for (Int32 aIndex = 0; aIndex < theEmergency.Element("Glossar").Elements("Begriff").Count(); aIndex++)
                {
                    if (theEmergency.Element("Glossar").Elements("Begriff").ElementAt(aIndex).Attribute("Titel") == null)
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Text des {0}. Begriffes Glossar fehlt. Bitte Text definieren oder Begriff löschen.",
                                                        (aIndex + 1)),
                                          "")));
                    else
                    {
                        // Each Begriff title is looked up with IsEntryTitle, and a rejected title
                        // is quoted with its 1-based position.
                        String aText = theEmergency.Element("Glossar").Elements("Begriff").ElementAt(aIndex).Attribute("Titel").Value;
                        if (EmergencyEnumerationListProvider.Instance.IsEntryTitle(aText) == false)
                        {
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Text '{0}' des {1}. Begriffes Glossar ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Text aus Liste setzen oder Begriff löschen.",
                                                            aText,
                                                            (aIndex + 1)),
                                              "")));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The private function <see cref="InspectRemarkAbbreviationsData(System.Xml.Linq.XElement, System.Xml.Linq.XElement)"/>
        /// inspects the remark abbreviations data of an LINQ XML-Element 'Emergency'.
        /// </summary>
        private static void InspectRemarkAbbreviationsData(XElement theEmergency, XElement theErrors)
        {
            // Abkuerzungen is optional. When present, it needs at least one Abkuerzung.
            if (theEmergency.Element("Abkuerzungen") == null)
                return;

            if (theEmergency.Element("Abkuerzungen").Elements("Abkuerzung").Count() == 0)
                theErrors.Add(new XElement("Error",
                    String.Format("{0}{1}",
                                  "Abkürzungen fehlen. Bitte mindestens eine Abkürzung definieren oder Abkürzungen löschen.",
                                  "")));
            else
            {
                for (Int32 aIndex = 0; aIndex < theEmergency.Element("Abkuerzungen").Elements("Abkuerzung").Count(); aIndex++)
                {
                    if (theEmergency.Element("Abkuerzungen").Elements("Abkuerzung").ElementAt(aIndex).Attribute("Titel") == null)
                        theErrors.Add(new XElement("Error",
                            String.Format("{0}{1}",
                                          String.Format("Text der {0}. Abkürzung fehlt. Bitte Text definieren oder Abkürzung löschen.",
                                                        (aIndex + 1)),
                                          "")));
                    else
                    {
                        // Each Abkuerzung title is looked up with IsAbbreviationTitle, and a
                        // rejected title is quoted with its 1-based position.
                        String aText = theEmergency.Element("Abkuerzungen").Elements("Abkuerzung").ElementAt(aIndex).Attribute("Titel").Value;
                        if (EmergencyEnumerationListProvider.Instance.IsAbbreviationTitle(aText) == false)
                        {
                            theErrors.Add(new XElement("Error",
                                String.Format("{0}{1}",
                                              String.Format("Text '{0}' der {1}. Abkürzungen ist falsch geschrieben oder steht nicht zur Verfügung. Bitte Text aus Liste setzen oder Abkürzung löschen.",
                                                            aText,
                                                            (aIndex + 1)),
                                              "")));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The private function <see cref="GetDefaultKeyWords()"/>
        /// gets an LINQ XML-Element 'SchluesselWoerter' with default values.
        /// </summary>
        /// <seealso cref="CreateDefaultEmergency()"/>
        private static XElement GetDefaultKeyWords()
        {
            // The key words sit in their own container, and the identity and body part checks use
            // Descendants, so these nested placeholders are exactly what those checks find. Each
            // list gets one placeholder child with an empty Code.
            XElement aKeyWords = new XElement("SchluesselWoerter");
            aKeyWords.Add(
                new XElement("Fachgebiete",
                    new XElement("Fachgebiet",
                        new XAttribute("Code", ""))));
            aKeyWords.Add(
                new XElement("KoerperRegionen",
                    new XElement("KoerperRegion",
                        new XAttribute("Code", ""))));
            // The single KoerperTeil placeholder has both Code and Defect empty, so
            // InspectBodyPartData reports both as missing for part 1, without the delete hint.
            aKeyWords.Add(
                new XElement("KoerperTeile",
                    new XElement("KoerperTeil",
                        new XAttribute("Code", ""),
                        new XAttribute("Defect", ""))));
            return aKeyWords;
        }
        /// <summary>
        /// The private function <see cref="GetDefaultPatient()"/>
        /// gets an LINQ XML-Element 'Patient' with default values.
        /// </summary>
        /// <seealso cref="CreateDefaultEmergency()"/>
        private static XElement GetDefaultPatient()
        {
            // An empty Mime passes the Patient/Mime presence check, so the actor checks run and
            // report the missing Rolle attribute, Alter, Geschlecht and Rolle element.
            return new XElement("Patient",
                            new XElement("Mime"));
        }
        /// <summary>
        /// The private function <see cref="GetDefaultResults()"/>
        /// gets an LINQ XML-Element 'Befund' with default values.
        /// </summary>
        /// <seealso cref="CreateDefaultEmergency()"/>
        private static XElement GetDefaultResults()
        {
            // VerdachtsDiagnose starts empty, so the suspected diagnosis check reports it as
            // blank. No Erkrankungen or Verletzungen are added, so the findings check also reports
            // that neither exists.
            XElement aResults = new XElement("Befund",
                                    new XAttribute("VerdachtsDiagnose", ""));
            // Consciousness Lage starts as "orientiert", and the other fields start as "-". The
            // dash passes the blank tests, so Pupillen is accepted as it stands, while Schmerzen
            // and Lage still go through their list lookups.
            aResults.Add(
                new XElement("Bewusstsein",
                    new XElement("Lage", "orientiert"),
                    new XElement("Schmerzen", "-"),
                    new XElement("Pupillen", "-")));

            // Respiration fields start as "-". Frequenz passes because it has no lookup, while
            // Lage is handed to IsRespirationStateId.
            aResults.Add(
                new XElement("Atmung",
                    new XElement("Lage", "-"),
                    new XElement("Frequenz", "-")));
            // All seven circulation fields exist once with "-", so the count stages pass. Only
            // Lage and Rhythmus are then looked up in lists; the other five accept the dash.
            aResults.Add(
                new XElement("Kreislauf",
                    new XElement("Lage", "-"),
                    new XElement("Frequenz", "-"),
                    new XElement("Rhythmus", "-"),
                    new XElement("Blutdruck", "-"),
                    new XElement("Blutsauerstoff", "-"),
                    new XElement("Blutzucker", "-"),
                    new XElement("Temperatur", "-")));
            return aResults;
        }
                /// <summary>
        /// The private function <see cref="GetDefaultTreatment()"/>
        /// gets an LINQ XML-Element 'Massnahmen' with default values.
        /// </summary>
        /// <seealso cref="CreateDefaultEmergency()"/>
        private static XElement GetDefaultTreatment()
        {
            // Treatment starts with a Lagerung whose Titel and Bild are empty and with no
            // Massnahme. Inspect therefore reports the empty Lagerung title and the missing aid
            // measures, and in null mode it also reports the empty Bild.
            XElement aTreatment = new XElement("Massnahmen");

            aTreatment.Add(
                    new XElement("Lagerung",
                        new XAttribute("Titel", ""),
                        new XAttribute("Bild", "")));
            return aTreatment;
        }
    }
}
