using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Liste der Aufzählungen für Eintragungsfelder der Dokumentation
    /// </summary>
    class EmergencyEnumerationListProvider
    {
        #region SINGLETON

        /// <summary>
        /// Created on first access to Instance, so the schema file is loaded once and kept for the
        /// life of the process. The getter has no lock, so two threads that reach it first at the
        /// same time can each build an instance.
        /// </summary>
        private static EmergencyEnumerationListProvider myInstance;

        private EmergencyEnumerationListProvider()
        {
            // A load failure here escapes from the Instance getter as GarbeLor, and
            // myInstance stays null, so the next access tries again.
            LoadData();
        }

        /// <summary>
        /// Instanz der Klasse
        /// </summary>
        public static EmergencyEnumerationListProvider Instance
        {
            get
            {
                if (myInstance == null)
                {
                    myInstance = new EmergencyEnumerationListProvider();
                }
                return myInstance;
            }
        }

        #endregion

        #region ATTRIBUTE

        private XDocument myData = null;

        /// <summary>
        /// Built while the instance is constructed, so PathProvider.Instance must already resolve
        /// to a valid root directory at that point. With a root of "C:\App" the path becomes
        /// "C:\App\Data\MedicalCases\Notfallarten.xsd".
        /// </summary>
        private readonly string myDataFilePath = string.Format("{0}\\Data\\MedicalCases\\Notfallarten.xsd", PathProvider.Instance.ApplicationRootDirectoryPath);

        /// <summary>
        /// Every lookup prefixes element names with this namespace. Schema elements written without
        /// the XML Schema namespace are not found.
        /// </summary>
        private readonly XNamespace myNamespace = "http://www.w3.org/2001/XMLSchema";

        #endregion

        #region LOAD METHOD

        private void LoadData()
        {
            try
            {
                myData = XDocument.Load(myDataFilePath);
            }
            catch (Exception anException)
            {
                // FileInfo.FullName reports the absolute path, so a relative root directory still
                // shows where the load looked.
                throw new GarbeLor(string.Format("Load Emergeny schema file '{0}' failed.", new System.IO.FileInfo(myDataFilePath).FullName), anException);
            }
        }

        #endregion

        #region DOCUMENTATION

        #region FIELD

        /// <summary>
        /// Alle Kodierungen (Schlüssel) der Fachgebiete
        /// </summary>
        public IEnumerable<string> GetFieldIdEnumerations()
        {
            // Single() throws InvalidOperationException unless exactly one complexType is named
            // FachgebietType. An enumeration element without a value attribute throws
            // NullReferenceException. The query is lazy and throws only when it is enumerated, not
            // when this method returns.
            return myData.Descendants(myNamespace + "complexType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "FachgebietType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Karten Signatur der Notfall-Art
        /// </summary>
        /// <param name="theFieldId">Notfall-Art ID</param>
        /// <returns>Karten Signatur der Notfall-Art</returns>
        public string GetFieldTitle(string theFieldId)
        {
            try
            {
                // The codes and titles are fixed here and are not read from the schema, so they
                // must be kept in step with FachgebietType by hand. Matching is case-sensitive:
                // "m" is valid, "M" is not.
                switch (theFieldId)
                {
                    case "C": return "C - Chirurgischer Notfall";
                    case "GY": return "GY - Gynäkologisch-Geburtshilflicher Notfall";
                    case "HK": return "HK - Notfall durch Hitze oder Kälte";
                    case "I": return "I - Internistischer Notfall";
                    case "K": return "K - Kinder-Notfall";
                    case "N": return "N - Neurologisch-Psychiatrischer Notfall";
                    case "V": return "V - Vergiftung";
                    case "m": return "m - Patient mit Schäden aus mehreren Fachgebieten";
                    // Unknown, empty and null IDs all end up as GarbeLor with this
                    // exception as the inner exception. A null ID takes the default branch rather
                    // than failing.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Get Field Title from ID '{0}' failed.", theFieldId), anException);
            }
        }

        /// <summary>
        /// Prüft ob eine gültige Notfallart ID vorliegt
        /// </summary>
        /// <param name="theFieldId">Notfallart ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsFieldId(string theFieldId)
        {
            // Holds the same code set as GetFieldTitle, so a code added in one switch must be
            // added in the other. A null ID returns false.
            switch (theFieldId)
            {
                case "C": return true;
                case "GY": return true;
                case "HK": return true;
                case "I": return true;
                case "K": return true;
                case "N": return true;
                case "V": return true;
                case "m": return true;
            }
            return false;
        }

        #endregion

        #region BODY AND ORGAN

        /// <summary>
        /// Aufzählung der Körperregionen (thorax, bauch, becken)
        /// </summary>
        public IEnumerable<string> GetBodyRegionIdEnumerations()
        {
            // This is a complexType lookup, unlike the vital-sign lists, which use simpleType. The
            // schema must keep exactly one KoerperRegionType.
            return myData.Descendants(myNamespace + "complexType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "KoerperRegionType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Körperregion ID?
        /// </summary>
        /// <param name="theBodyRegionId">Zu prüfende, potentielle Körperregion-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsBodyRegionId(string theBodyRegionId)
        {
            // Re-reads the schema tree on every call, and throws if the type is missing rather
            // than returning false.
            return GetBodyRegionIdEnumerations().Contains(theBodyRegionId);
        }

        /// <summary>
        /// Aufzählung der Körperteile (Kopf, Hals, Arm ...)
        /// </summary>
        public IEnumerable<string> GetBodyPartIdEnumerations()
        {
            return myData.Descendants(myNamespace + "complexType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "KoerperTeilType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Sortierte Aufzählung der Körperteil-Titel
        /// </summary>
        /// <returns>Körperteil-Titel Aufzählung</returns>
        public IEnumerable<string> GetBodyPartTitleEnumerations()
        {
            // Goes through Instance rather than this, which is the same object because the
            // constructor is private.
            IEnumerable<string> aResult = Instance.GetBodyPartIdEnumerations();
            // Sorted by display title rather than by ID, with the current culture's string
            // comparison. The result is lazy, so each enumeration recomputes the titles and can
            // throw at that point.
            aResult = aResult.Select(aBodyPartId => Instance.GetBodyPartTitle(aBodyPartId)).OrderBy(aBodyPartTitle => aBodyPartTitle);
            return aResult;
        }

        /// <summary>
        /// Übersetzung Körperteil ID -> Körperteil-Titel
        /// </summary>
        /// <param name="theBodyPartId">Körperteil ID</param>
        /// <returns>Körperteil-Titel</returns>
        public string GetBodyPartTitle(string theBodyPartId)
        {
            try
            {
                // IDs with the "%LR%" prefix must hold exactly one space. For example, "%LR% Arm"
                // gives the title "Arm". Any other ID is returned unchanged as its own title.
                if (theBodyPartId.StartsWith("%LR%"))
                {
                    string[] aSplitted = theBodyPartId.Split(' ');

                    if(aSplitted.Length == 2)
                    {
                        return aSplitted[1];
                    }

                    // A "%LR%" ID with no space, or with more than one space, is rejected. Such a
                    // title could not be turned back into its ID.
                    throw new ArgumentOutOfRangeException();
                }
                return theBodyPartId;
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Get Body Part Title from ID '{0}' failed.", theBodyPartId), anException);
            }
        }

        /// <summary>
        /// Übersetzung Körperteil-Titel -> Körperteil ID
        /// </summary>
        /// <param name="theBodyPartTitle">Körperteil-Titel</param>
        /// <returns>Körperteil ID</returns>
        public string GetBodyPartId(string theBodyPartTitle)
        {
            try
            {
                // A blank or whitespace-only title maps to an empty ID. A null title throws
                // NullReferenceException, which is wrapped below.
                if (theBodyPartTitle.Trim() == string.Empty)
                {
                    return string.Empty;
                }
                
                // Inverse of GetBodyPartTitle: an ID matches when it ends with the title. For
                // example, "Arm" matches "%LR% Arm", and it also matches any longer ID that
                // happens to end in "Arm".
                var aFoundResult = GetBodyPartIdEnumerations().Where(aCode => aCode.EndsWith(theBodyPartTitle));

                // With no match the title is returned as the ID, which holds for plain IDs whose
                // title is the ID itself.
                if (aFoundResult.Count() == 0)
                {
                    return theBodyPartTitle;
                }

                // When several IDs match, schema order decides which one is returned. Count()
                // followed by First() enumerates the lazy query twice.
                return aFoundResult.First();
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Get Body Part ID from Title '{0}' failed.", theBodyPartTitle), anException);
            }
        }

        /// <summary>
        /// Gültige Körperteil ID?
        /// </summary>
        /// <param name="theBodyPartId">Zu prüfende, potentielle Körperteil-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsBodyPartId(string theBodyPartId)
        {
            return GetBodyPartIdEnumerations().Contains(theBodyPartId);
        }

        /// <summary>
        /// Aufzählung der Organe (Herz, Niere, Dickdarm ...)
        /// </summary>
        /// <returns>Organ ID Aufzählung</returns>
        public IEnumerable<string> GetOrganIdEnumerations()
        {
            return myData.Descendants(myNamespace + "complexType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "OrganType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Sortierte Aufzählung der Organ-Titel
        /// </summary>
        /// <returns>Organ-Titel Aufzählung</returns>
        public IEnumerable<string> GetOrganTitleEnumerations()
        {
            // Same pattern as GetBodyPartTitleEnumerations: titles are sorted with the current
            // culture and evaluated lazily.
            IEnumerable<string> aResult = Instance.GetOrganIdEnumerations();
            aResult = aResult.Select(aOrganId => Instance.GetOrganTitle(aOrganId)).OrderBy(aOrganTitle => aOrganTitle);
            return aResult;
        }

        /// <summary>
        /// Übersetzung Organ ID -> Organ-Titel
        /// </summary>
        /// <param name="theOrganId">Organ ID</param>
        /// <returns>Organ-Titel</returns>
        public string GetOrganTitle(string theOrganId)
        {
            try
            {
                // Same "%LR%" rule as for body parts: exactly one space, and the part after it is
                // the title.
                if (theOrganId.StartsWith("%LR%"))
                {
                    string[] aSplitted = theOrganId.Split(' ');

                    if (aSplitted.Length == 2)
                    {
                        return aSplitted[1];
                    }

                    throw new ArgumentOutOfRangeException();
                }
                return theOrganId;
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Get Organ Title from ID '{0}' failed.", theOrganId), anException);
            }
        }

        /// <summary>
        /// Übersetzung Organ-Titel -> Organ ID
        /// </summary>
        /// <param name="theOrganTitle">Organ-Titel</param>
        /// <returns>Organ ID</returns>
        public string GetOrganId(string theOrganTitle)
        {
            try
            {
                if (theOrganTitle.Trim() == string.Empty)
                {
                    return string.Empty;
                }

                // Suffix match: the first ID in schema order that ends with the title is returned,
                // so a short title can match an unintended longer ID.
                var aFoundResult = GetOrganIdEnumerations().Where(aCode => aCode.EndsWith(theOrganTitle));

                if (aFoundResult.Count() == 0)
                {
                    return theOrganTitle;
                }

                return aFoundResult.First();
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Get Organ ID from Title '{0}' failed.", theOrganTitle), anException);
            }
        }

        /// <summary>
        /// Gültige Organ ID?
        /// </summary>
        /// <param name="theOrgaId">Zu prüfende, potentielle Organ-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsOrganId(string theOrgaId)
        {
            return GetOrganIdEnumerations().Contains(theOrgaId);
        }

        #endregion

        #region VITAL PARAMETRES

        /// <summary>
        /// Aufzählung der Bewusstseins Zustände (wach, somnolent ...)
        /// </summary>
        /// <returns>Bewusstseins Zustände ID Aufzählung</returns>
        public IEnumerable<string> GetConsciousnessStateIdEnumerations()
        {
            // The vital-sign lists are simpleType definitions. Renaming one to a complexType in
            // the schema makes Single() throw.
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "BewusstseinsLageType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Bewusstseinszustand ID?
        /// </summary>
        /// <param name="theConsciousnessStateId">Zu prüfende, potentielle Bewusstseinszustand-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsConsciousnessStateId(string theConsciousnessStateId)
        {
            return GetConsciousnessStateIdEnumerations().Contains(theConsciousnessStateId);
        }

        /// <summary>
        /// Aufzählung der Bewusstseins Zustände abhängig von Schmerz (a, p, u ...)
        /// </summary>
        /// <returns>Bewusstseins Zustände abhängig von Schmerz ID Aufzählung</returns>
        public IEnumerable<string> GetConsciousnessPainIdEnumerations()
        {
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "SchmerzenType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Bewusstseinszustand abhängig von Schmerz ID?
        /// </summary>
        /// <param name="theConsciousnessPainId">Zu prüfende, potentielle bewusstseinszustand abhängig von Schmerz-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsConsciousnessPainId(string theConsciousnessPainId)
        {
            return GetConsciousnessPainIdEnumerations().Contains(theConsciousnessPainId);
        }

        /// <summary>
        /// Aufzählung der Atmungszustände (Spontan, Hyperventiliert, Unregelmäßig ...)
        /// </summary>
        /// <returns>Atmungszustände ID Aufzählung</returns>
        public IEnumerable<string> GetRespirationStateIdEnumerations()
        {
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "AtmungLageType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Atmungszustand ID?
        /// </summary>
        /// <param name="theRespirationStateId">Zu prüfende, potentielle Atmungszustand-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsRespirationStateId(string theRespirationStateId)
        {
            return GetRespirationStateIdEnumerations().Contains(theRespirationStateId);
        }

        /// <summary>
        /// Aufzählung der Kreislaufzustände (Stabil, Bradykard, Anhyperton ...)
        /// </summary>
        /// <returns>Kreislaufzustände ID Aufzählung</returns>
        public IEnumerable<string> GetCirculationStateIdEnumerations()
        {
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "KreislaufLageType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Kreislaufzustand ID?
        /// </summary>
        /// <param name="theCirculationStateId">Zu prüfende, potentielle Kreislaufzustand-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsCirculationStateId(string theCirculationStateId)
        {
            return GetCirculationStateIdEnumerations().Contains(theCirculationStateId);
        }

        /// <summary>
        /// Aufzählung der Kreislaufrhythmus Zustände (Sinus, Vorhofflimmern ...)
        /// </summary>
        /// <returns>Kreislaufrhythmus Zustände ID Aufzählung</returns>
        public IEnumerable<string> GetCirculationRhythmusIdEnumerations()
        {
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "KreislaufRhythmusType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Kreislaufrhythmus ID?
        /// </summary>
        /// <param name="theCirculationRhythmusId">Zu prüfende, potentielle Kreislaufrhythmus-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsCirculationRhythmusId(string theCirculationRhythmusId)
        {
            return GetCirculationRhythmusIdEnumerations().Contains(theCirculationRhythmusId);
        }

        /// <summary>
        /// Aufzählung der Geschlechts Typen (Mann, Frau, Undefiniert)
        /// </summary>
        /// <returns>Geschlechts Typen ID Aufzählung</returns>
        public IEnumerable<string> GetSexIdEnumerations()
        {
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "GeschlechtType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        #endregion

        #region DIAGNOSES

        /// <summary>
        /// Aufzählung der Frakturen
        /// </summary>
        /// <returns>Frakturen-ID Aufzählung</returns>
        public IEnumerable<string> GetFractureIdEnumerations()
        {
            // These values come from SupplementProvider and not from the schema. The sorted titles
            // double as the IDs, so the Is… checks compare against titles.
            return SupplementProvider.Instance.FractureTitles.OrderBy(aFracture => aFracture.Value).Select(aFracture => aFracture.Value);
        }

        /// <summary>
        /// Gültige Fraktur ID?
        /// </summary>
        /// <param name="theFractureId">Zu prüfende, potentielle Fraktur-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsFractureId(string theFractureId)
        {
            return GetFractureIdEnumerations().Contains(theFractureId);
        }

        /// <summary>
        /// Aufzählung der Infektionen
        /// </summary>
        /// <returns>Infektions-ID Aufzählung</returns>
        public IEnumerable<string> GetInfectionIdEnumerations()
        {
            return SupplementProvider.Instance.InfectionTitles.OrderBy(aInfection => aInfection.Value).Select(aInfection => aInfection.Value);
        }

        /// <summary>
        /// Gültige Infektions-ID?
        /// </summary>
        /// <param name="theInfectionId">Zu prüfende, potentielle Infektions-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsInfectionId(string theInfectionId)
        {
            return GetInfectionIdEnumerations().Contains(theInfectionId);
        }

        /// <summary>
        /// Aufzählung der Intoxikationen
        /// </summary>
        /// <returns>Intoxikations-ID Aufzählung</returns>
        public IEnumerable<string> GetIntoxicationIdEnumerations()
        {
            return SupplementProvider.Instance.IntoxicationTitles.OrderBy(aIntoxication => aIntoxication.Value).Select(aIntoxication => aIntoxication.Value);
        }

        /// <summary>
        /// Gültige Intoxikations-ID?
        /// </summary>
        /// <param name="theIntoxicationId">Zu prüfende, potentielle Intoxikations-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsIntoxicationId(string theIntoxicationId)
        {
            return GetIntoxicationIdEnumerations().Contains(theIntoxicationId);
        }

        #endregion

        #region AIRWAY

        /// <summary>
        /// Aufzählung der Defekte (Intubation, Larynxmaske ...)
        /// </summary>
        public IEnumerable<string> GetDefectIdEnumerations()
        {
            // Searches attribute declarations, not types. Exactly one attribute named "Defect"
            // with inline enumerations must exist.
            return myData.Descendants(myNamespace + "attribute").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "Defect").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Defekt ID?
        /// </summary>
        /// <param name="theDefectTitle">Zu prüfender, potentieller Defekt-Titel</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsDefectTitle(string theDefectTitle)
        {
            return GetDefectIdEnumerations().Contains(theDefectTitle);
        }

        #endregion

        #region REPORT

        #region POSITION

        /// <summary>
        /// Aufzählung aller Positions-Vorlagen
        /// </summary>
        /// <returns>Aufzählung aller Positions-ID</returns>
        public IEnumerable<string> GetPositionTitleEnumerations()
        {
            // Values come from PositionProvider and are sorted by title with the current culture.
            return PositionProvider.Instance.PositionTitles.OrderBy(aPosition => aPosition.Value).Select(aPosition => aPosition.Value);
        }

        #endregion

        #region QUALIFICATION

        /// <summary>
        /// Aufzählung der Ausbildungsgruppen (RS, NA, OA, DD, AD, ZD, ED)
        /// </summary>
        public IEnumerable<string> GetQualificationIdEnumerations()
        {
            // Reads QualifikationType as a simpleType. The list in the summary above is not
            // checked against the schema.
            return myData.Descendants(myNamespace + "simpleType").Where(aType => aType.Attribute("name") != null && aType.Attribute("name").Value == "QualifikationType").Single().Descendants(myNamespace + "enumeration").Select(aEnumeration => aEnumeration.Attribute("value").Value);
        }

        /// <summary>
        /// Gültige Qualifikations-ID?
        /// </summary>
        /// <param name="theQualificaitonId">Zu prüfende, potentielle Qualifikations-ID</param>
        /// <returns>Prüfergebnis</returns>
        public bool IsQualificaitonId(string theQualificaitonId)
        {
            return GetQualificationIdEnumerations().Contains(theQualificaitonId);
        }

        # endregion

        #region NOTE

        /// <summary>
        /// Aufzählung der aller Note-Schlüssel-Titel
        /// </summary>
        public IEnumerable<string> GetNoteTitleEnumerations()
        {
            return SupplementProvider.Instance.NoteTitles.OrderBy(aNote => aNote.Value).Select(aNote => aNote.Value);
        }

        /// <summary>
        /// Prüft ob ein Note-Schlüssel-Title ein gültiges Note-Element referenziert
        /// </summary>
        /// <param name="theNoteTitle">Zu prüfender Schlüssel</param>
        /// <returns>True wenn Schlüssel in Liste der Note-Elemente vorhanden - ansonsten False</returns>
        public bool IsNoteTitle(string theNoteTitle)
        {
            return GetNoteTitleEnumerations().Contains(theNoteTitle);
        }

        #endregion

        #region ENTRY

        /// <summary>
        /// Aufzählung der aller Entry-Schlüssel-Titel
        /// </summary>
        public IEnumerable<string> GetEntryTitleEnumerations()
        {
            return SupplementProvider.Instance.EntryTitles.OrderBy(aEntry => aEntry.Value).Select(aEntry => aEntry.Value);
        }

        /// <summary>
        /// Prüft ob ein Entry-Schlüssel-Title ein gültiges Entry-Element referenziert
        /// </summary>
        /// <param name="theEntryTitle">Zu prüfender Schlüssel</param>
        /// <returns>True wenn Schlüssel in Liste der Entry-Elemente vorhanden - ansonsten False</returns>
        public bool IsEntryTitle(string theEntryTitle)
        {
            return GetEntryTitleEnumerations().Contains(theEntryTitle);
        }

        #endregion

        #region ABBREVIATION

        /// <summary>
        /// Aufzählung der aller Abbreviation-Schlüssel-Titel
        /// </summary>
        public IEnumerable<string> GetAbbreviationTitleEnumerations()
        {
            return SupplementProvider.Instance.AbbreviationTitles.OrderBy(aAbbreviation => aAbbreviation.Value).Select(aAbbreviation => aAbbreviation.Value);
        }

        /// <summary>
        /// Prüft ob ein Abbreviation-Schlüssel-Title ein gültiges Abbreviation-Element referenziert
        /// </summary>
        /// <param name="theAbbreviationTitle">Zu prüfender Schlüssel</param>
        /// <returns>True wenn Schlüssel in Liste der Abbreviation-Elemente vorhanden - ansonsten False</returns>
        public bool IsAbbreviationTitle(string theAbbreviationTitle)
        {
            return GetAbbreviationTitleEnumerations().Contains(theAbbreviationTitle);
        }

        #endregion

        #endregion
    }

    #endregion
}
