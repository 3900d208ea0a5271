/*
 * Builds XML MedicalRecord documents from study data read through provider singletons, and later
 * reshapes finished records for other uses. GetStudyDataPageData and GetStudyScriptData share
 * GetStudyBasicData. That step creates a skeleton, copies announcements, scene, bystanders,
 * comments and history, and inserts one patient actor built from the study's emergencies. Each
 * public method then changes that same XElement in place through a fixed sequence of private
 * steps, and each step expects the elements that earlier steps created. The script path also
 * narrows the record to one location, qualification, laterality and set of stress factors. The
 * class keeps no fields, so all state lives in the tree being built and in the providers it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    /// <summary>
    /// Holds no instance state. Every method either builds a new XElement or changes the one it is
    /// handed, so each call works on its own tree.
    /// </summary>
    public class MedicalRecordFactory
    {
        #region Set ststudy specific data.

        /// <summary>
        /// Needs the SequenceSpecification child that GetSkeleton creates. The Study statement
        /// added here is later read by the error message in AddLocationData.
        /// </summary>
        private void SetStudySpecification(XElement theMedicalRecord, string theStudyTitle)
        {
            theMedicalRecord.Element("SequenceSpecification").Add(
                SetStudy(theStudyTitle));
        }

        /// <summary>
        /// Runs right after GetStudyBasicData on the script path, because AddLocation,
        /// AddQualification and AddStressFactors, and the laterality lookup in GetStudyScriptData,
        /// all read the statements written here. Actors.Element("Actor") reaches the patient
        /// because SetEmergencyData inserts it with AddFirst, ahead of any bystanders.
        /// </summary>
        private void SetStudyScriptSpecification(XElement theMedicalRecord, string theLocationTitle, string theQualificationTitle, string theLateralityTitle, string[] theStressFactorsTitles)
        {
            theMedicalRecord.Element("SequenceSpecification").Add(
                SetLocation(theLocationTitle),
                SetQualification(theQualificationTitle));
            // The stress factors are built twice, once for Specification and once for Coverage, so
            // the two lists are independent. RemoveStressFactor later trims only the Coverage
            // copy, while Specification keeps every requested title.
            theMedicalRecord.Element("Actors").Element("Actor").Element("Specification").Add(
                SetLaterality(theLateralityTitle),
                SetStressFactors(theStressFactorsTitles));
            theMedicalRecord.Element("Actors").Element("Actor").Element("Coverage").Add(
                SetStressFactors(theStressFactorsTitles));
        }

        /// <summary>
        /// Produces Study/Statement with the title as its text and a Reference of the form
        /// StudyDataPage::&lt;title&gt;; for example, the title Sturz gives StudyDataPage::Sturz.
        /// </summary>
        private XElement SetStudy(string theStudyTitle)
        {
            return new XElement("Study",
                                new XElement("Statement",
                                                theStudyTitle,
                                                new XAttribute("Reference", string.Format("StudyDataPage::{0}", theStudyTitle))));
        }

        /// <summary>
        /// A null title selects the fallback location allgemein, marked with the Postfix "
        /// (Voreinstellung)"; any other title is used as given. In both branches the Reference is
        /// Location::&lt;statement text&gt;. The Statement text is what AddLocationData compares
        /// against the Title of each Scene location.
        /// </summary>
        private XElement SetLocation(string theLocationTitle)
        {
            var vLocation = new XElement("Location");
            if (theLocationTitle == null)
            {
                vLocation.Add(new XElement("Statement",
                                            new XAttribute("Postfix", " (Voreinstellung)"),
                                            "allgemein"));
                // The Reference is added afterwards, to the Statement just created. allgemein
                // matches the Title of the general location that SetMedicalStudyScene always puts
                // first in Scene.
                vLocation.Element("Statement").Add(new XAttribute("Reference", "Location::allgemein"));
            }
            else
            {
                vLocation.Add(new XElement("Statement",
                                            theLocationTitle));
                vLocation.Element("Statement").Add(new XAttribute("Reference", string.Format("Location::{0}", theLocationTitle)));
            }
            return vLocation;
        }

        /// <summary>
        /// For null, the provider's default qualification id is turned into its title. That title,
        /// not the id, becomes both the Statement text and the key for the XHTML file path,
        /// matching the non-null branch, where the caller already passes a title.
        /// </summary>
        private XElement SetQualification(string theQualificationTitle)
        {
            var vQualification = new XElement("Qualification");
            if (theQualificationTitle == null)
            {
                vQualification.Add(new XElement("Statement",
                                                    new XAttribute("Postfix", " (Voreinstellung)"),
                                                    QualificationProvider.Instance.GetQualificationTitle(QualificationProvider.Instance.DefaultQualificationId)));
                vQualification.Element("Statement").Add(new XAttribute("Reference", QualificationProvider.Instance.GetQualificationXhtmlFilePath(
                                                                    QualificationProvider.Instance.GetQualificationTitle(QualificationProvider.Instance.DefaultQualificationId))));
            }
            else
            {
                vQualification.Add(new XElement("Statement",
                                                    theQualificationTitle));
                vQualification.Element("Statement").Add(new XAttribute("Reference", QualificationProvider.Instance.GetQualificationXhtmlFilePath(theQualificationTitle)));
            }
            return vQualification;
        }

        /// <summary>
        /// Null gives rechts with the default Postfix. Unlike location and qualification, no
        /// Reference is attached. GetStudyScriptData later passes this Statement text to
        /// SetLaterality, so it must be a title the provider's GetLateralityCode can resolve.
        /// </summary>
        private XElement SetLaterality(string theLateralityTitle)
        {
            var vLaterality = new XElement("Laterality");
            if (theLateralityTitle == null)
            {
                vLaterality.Add(new XElement("Statement",
                                                    new XAttribute("Postfix", " (Voreinstellung)"),
                                                    "rechts"));
            }
            else
            {
                vLaterality.Add(new XElement("Statement",
                                                    theLateralityTitle));
            }
            return vLaterality;
        }

        /// <summary>
        /// Null and empty arrays both produce a single Statement keine, the marker that
        /// AddStressFactors and RemoveStressFactor test for. Otherwise there is one Statement per
        /// title, duplicates included.
        /// </summary>
        private XElement SetStressFactors(string[] theStressFactorsTitles)
        {
            var vStressFactors = new XElement("StressFactors");
            if (theStressFactorsTitles == null)
            {
                vStressFactors.Add(new XElement("Statement",
                                                "keine"));
            }
            else if (theStressFactorsTitles.Length == 0)
            {
                vStressFactors.Add(new XElement("Statement",
                                                "keine"));
            }
            else
            {
                // Sorting with the default string comparer keeps the Specification and Coverage
                // copies in the same order; for example, {Zeitdruck, Dunkelheit} becomes
                // Dunkelheit, then Zeitdruck.
                vStressFactors.Add(from aString in theStressFactorsTitles.OrderBy(aString => aString)
                                   select new XElement("Statement",
                                                        aString));
            }
            return vStressFactors;
        }

        #endregion


        #region Set location data.

        /// <summary>
        /// The order matters. The scene is first narrowed to a single location, then the weather
        /// node is prepended, and only then do the adaptation steps read Scene/Location and its
        /// attributes.
        /// </summary>
        private void AddLocation(XElement theMedicalRecord)
        {
            AddLocationData(theMedicalRecord);
            SetWeatherDefault(theMedicalRecord);
            AdaptToLocation(theMedicalRecord);
        }

        /// <summary>
        /// Keeps only the Scene locations whose Title equals the chosen location statement; with
        /// the default allgemein this leaves the general location built from SituationVorOrt. If
        /// nothing matches, the study does not offer that location, and a GarbeLor naming both the
        /// location and the study is thrown.
        /// </summary>
        private void AddLocationData(XElement theMedicalRecord)
        {
            // Extensions.Remove takes a snapshot of the matching elements before detaching them,
            // so filtering and removing in one statement does not disturb the query.
            theMedicalRecord.Element("Scene").Elements("Location").Where(
                aLocation => aLocation.Attribute("Title").Value != theMedicalRecord.Element("SequenceSpecification").Element("Location").Element("Statement").Value).Remove();
            if (theMedicalRecord.Element("Scene").Elements("Location").Count() == 0)
                throw new GarbeLor(string.Format("Location '{0}' not defined by Study '{1}'.",
                                                            theMedicalRecord.Element("SequenceSpecification").Element("Location").Element("Statement").Value,
                                                            theMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value));
        }

        #region Set weather default.

        /// <summary>
        /// Derives the starting weather from the local clock. Months 4 through 9 give Spring and
        /// all others give Autumn, so a record built in month 3 or 10 gets Autumn. The Weather
        /// element is prepended to Scene, and SetWeather later replaces its Report.
        /// </summary>
        private void SetWeatherDefault(XElement theMedicalRecord)
        {
            var vNow = DateTime.Now;
            theMedicalRecord.Element("Scene").AddFirst(
                new XElement("Weather",
                                new XElement("Report",
                                                (((vNow.Month > 3) && (vNow.Month < 10)) ?
                                                        "Spring" : "Autumn"))));
        }

        #endregion

        /// <summary>
        /// The Einsatzart step runs before the configurable location expressions, so those
        /// expressions see the already rewritten RD announcement message.
        /// </summary>
        private void AdaptToLocation(XElement theMedicalRecord)
        {
            AdaptToLocationEinsatzart(theMedicalRecord);
            AdaptToLocationExtensions(theMedicalRecord);
        }

        #region Adapt data dependent on 'Einsatzart'.

        /// <summary>
        /// Acts only when the remaining Scene location carries an Einsatzart attribute. It then
        /// rewrites the parenthesised marker in the Message of the one announcement whose
        /// Qualification is RD; Single throws if there are none or several. This runs inside
        /// AddLocation, before AddQualificationData removes announcements of other qualifications,
        /// so the RD announcement is still present even when another qualification was chosen.
        /// </summary>
        private void AdaptToLocationEinsatzart(XElement theMedicalRecord)
        {
            if (theMedicalRecord.Element("Scene").Element("Location").Attribute("Einsatzart") != null)
            {
                string vArt = theMedicalRecord.Element("Scene").Element("Location").Attribute("Einsatzart").Value;
                XElement vCallSheetRD = theMedicalRecord
                                            .Element("Announcements").
                                            Elements("Announcement")
                                                .Where(
                                                    aAnnouncement =>
                                                    aAnnouncement.Attribute("Qualification").Value == "RD")
                                            .Single()
                                                .Element("Message");

                // Only the two listed Einsatzart values change the message; any other value leaves
                // it unchanged.
                switch (vArt)
                {
                    case "Arbeitsunfall":
                        {
                            // Worked example: (6: Notarzteinsatz x) matches with ClassId 6, an
                            // empty Art and ClassName arzt, and becomes (62: Notarzteinsatz -
                            // Arbeitsunfall). A marker such as (5: Notarzteinsatz x) leaves
                            // ClassId empty and yields (2: Notarzteinsatz - Arbeitsunfall). The
                            // greedy .* after einsatz runs to the last closing parenthesis in the
                            // message.
                            vCallSheetRD.Value = Regex.Replace(
                                                vCallSheetRD.Value,
                                                    "[(](?<ClassId>[26])?(?<Art>.*)?[:] Not(?<ClassName>.*)?einsatz .*[)]",
                                                    "(${ClassId}2: Not${ClassName}einsatz - Arbeitsunfall)");
                            break;
                        }
                    case "Verkehrsunfall":
                        {
                            // Same pattern as above with a different code; for example, (6:
                            // Notarzteinsatz x) becomes (60: Notarzteinsatz - Verkehrsunfall).
                            vCallSheetRD.Value = Regex.Replace(
                                                vCallSheetRD.Value,
                                                    "[(](?<ClassId>[26])?(?<Art>.*)?[:] Not(?<ClassName>.*)?einsatz .*[)]",
                                                    "(${ClassId}0: Not${ClassName}einsatz - Verkehrsunfall)");
                            break;
                        }
                }
            }
        }

        #endregion

        #region Adapt data dependent on location.

        /// <summary>
        /// Runs every location expression the provider supplies against the whole record, through
        /// one shared ExpressionHandler, in the order the provider returns them.
        /// </summary>
        private void AdaptToLocationExtensions(XElement theMedicalRecord)
        {
            var vHandler = new ExpressionHandler(theMedicalRecord);
            foreach (XElement vExtensionData in MedicalRecordProvider.Instance.GetLocationExpressions())
            {
                vHandler.ProcessExpression(new Expression(vExtensionData));
            }
        }

        #endregion

        #endregion

        #region Set qualification specific data.

        /// <summary>
        /// Must run after AddLocation, whose Einsatzart step still needs the RD announcement that
        /// AddQualificationData may remove.
        /// </summary>
        private void AddQualification(XElement theMedicalRecord)
        {
            AddQualificationData(theMedicalRecord);
            AdaptToQualification(theMedicalRecord);
        }

        private void AddQualificationData(XElement theMedicalRecord)
        {
            // Keeps only announcements whose Title attribute equals the chosen qualification
            // statement. Unlike the location filter, no error is raised if none remain.
            theMedicalRecord.Element("Announcements").Elements("Announcement").Where(
                aAnnouncement => aAnnouncement.Attribute("Title").Value != theMedicalRecord.Element("SequenceSpecification").Element("Qualification").Element("Statement").Value).Remove();
        }

        private void AdaptToQualification(XElement theMedicalRecord)
        {
            AdaptToQualificationExtensions(theMedicalRecord);
        }


        #region Adapt data dependent on qualification.

        /// <summary>
        /// Same mechanism as AdaptToLocationExtensions, but with the provider's qualification
        /// expressions, applied to the whole record rather than to the patient alone.
        /// </summary>
        private void AdaptToQualificationExtensions(XElement theMedicalRecord)
        {
            var vHandler = new ExpressionHandler(theMedicalRecord);
            foreach (XElement vExtensionData in MedicalRecordProvider.Instance.GetQualificationExpressions())
            {
                vHandler.ProcessExpression(new Expression(vExtensionData));
            }
        }

        #endregion

        #endregion

        #region Set Qualification specific patient data.

        /// <summary>
        /// Maps a qualification id to pruning of the patient's statements. Each id is tested
        /// separately, and an id that matches none of the four tests leaves the patient as it is.
        /// </summary>
        private void SetQualification(XElement thePatient, string theQualificationId)
        {
            if (theQualificationId == "EH") SetToQualificationEh(thePatient);
            if (theQualificationId == "SSD") SetToQualificationSsd(thePatient);
            if (theQualificationId == "San") SetToQualificationSan(thePatient);
            if (theQualificationId == "RD") SetToQualificationRd(thePatient);
        }

        /// <summary>
        /// Removes every Statement anywhere under the patient whose Qualification is San or RD,
        /// which includes MedicalAid entries. Statements without a Qualification attribute are
        /// always kept.
        /// </summary>
        private void SetToQualificationEh(XElement thePatient)
        {
            thePatient
                .Descendants("Statement")
                .Where(aStatement =>
                            aStatement.Attribute("Qualification") != null &&
                                (aStatement.Attribute("Qualification").Value == "San" ||
                                 aStatement.Attribute("Qualification").Value == "RD"))
                .Remove();
        }

        /// <summary>
        /// Keeps San statements and removes only those qualified RD.
        /// </summary>
        private void SetToQualificationSsd(XElement thePatient)
        {
            thePatient
                .Descendants("Statement")
                .Where(aStatement =>
                            aStatement.Attribute("Qualification") != null &&
                                aStatement.Attribute("Qualification").Value == "RD")
                .Remove();
        }

        /// <summary>
        /// Keeps the RD statements but marks each one with ValueDecoration Inconspicuous. If one
        /// already carries ValueDecoration, XElement.Add throws, because attribute names must be
        /// unique on an element.
        /// </summary>
        private void SetToQualificationSan(XElement thePatient)
        {
            foreach (XElement aStatement in thePatient
                .Descendants("Statement")
                .Where(aStatement =>
                            aStatement.Attribute("Qualification") != null &&
                                aStatement.Attribute("Qualification").Value == "RD"))
            {
                aStatement.Add(new XAttribute("ValueDecoration", "Inconspicuous"));
            }
        }

        private void SetToQualificationRd(XElement thePatient)
        { }

        #endregion

        #region Set laterality specific data.

        #region Add laterality information to garralio man.

        private void AddLaterality(XElement theMedicalRecord)
        { }

        #endregion

        /// <summary>
        /// Replaces every %LR% placeholder with the code the provider returns for the laterality
        /// title. It visits the text nodes below each descendant element and the attributes of each
        /// descendant element. Text and attributes placed directly on theData are not visited.
        /// Returns theData itself.
        /// </summary>
        private XElement SetLaterality(XElement theData, string theLateralityTitle)
        {
            string vLeftRight = MedicalRecordProvider.Instance.GetLateralityCode(theLateralityTitle);

            foreach (XElement vElement in theData.Descendants())
            {
                // Nested text is reached once for each enclosing element. After the first
                // replacement no placeholder is left, so later visits change nothing.
                foreach (XText vValue in vElement.DescendantNodes().OfType<XText>())
                {
                    vValue.Value = vValue.Value.Replace("%LR%", vLeftRight);
                }

                foreach (XAttribute vAttribute in vElement.Attributes())
                {
                    vAttribute.Value = vAttribute.Value.Replace("%LR%", vLeftRight);
                }
            }

            return theData;
        }

        #endregion

        #region Set stressfactors specific data.

        /// <summary>
        /// Does nothing when the first Specification statement is keine, the marker for no stress
        /// factors. Otherwise each requested title is resolved through the provider. It is either
        /// applied by the StressFactorHandler or, when the handler reports it absurd for this
        /// record, dropped from the Coverage list. The loop runs over Specification, which is never
        /// changed here, while removals happen only in Coverage.
        /// </summary>
        private void AddStressFactors(XElement theMedicalRecord)
        {
            if (theMedicalRecord.Element("Actors").Element("Actor").Element("Specification").Element("StressFactors").Element("Statement").Value != "keine")
            {
                var vHandler = new StressFactorHandler(theMedicalRecord);
                foreach (XElement vStatement in theMedicalRecord.Element("Actors").Element("Actor").Element("Specification").Element("StressFactors").Elements("Statement"))
                {
                    if (vHandler.IsStressFactorNotAbsurd(StressFactorsProvider.Instance.GetStressFactor(vStatement.Value)))
                    {
                        vHandler.ProcessStressFactor(StressFactorsProvider.Instance.GetStressFactor(vStatement.Value));
                    }
                    else
                    {
                        RemoveStressFactor(theMedicalRecord, vStatement.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Drops one title from the Coverage stress factors. When exactly one statement exists, it
        /// is overwritten with keine whatever its text, so Coverage never ends up empty. For
        /// example, {Dunkelheit} becomes {keine}, while {Dunkelheit, Zeitdruck} with Dunkelheit
        /// rejected becomes {Zeitdruck}.
        /// </summary>
        private void RemoveStressFactor(XElement theMedicalRecord, string theStressFactorTitle)
        {
            if (theMedicalRecord.Element("Actors").Element("Actor").Element("Coverage").Element("StressFactors").Elements("Statement").Count() == 1)
            {
                theMedicalRecord.Element("Actors").Element("Actor").Element("Coverage").Element("StressFactors").Element("Statement").Value =
                    "keine";
            }
            else
            {       
                // Removes every Coverage statement with that exact text, so a title requested
                // twice disappears in one call.
                theMedicalRecord
                    .Element("Actors").Element("Actor").Element("Coverage").Element("StressFactors").Elements("Statement")
                        .Where(aStatement => 
                                    aStatement.Value == theStressFactorTitle)
                        .Remove();
            }
        }

        #endregion


        #region Get studies data.

        /// <summary>
        /// Shared first stage of both document kinds. It builds the empty skeleton, records the
        /// study title, copies the study-wide sections from the provider's study element, and
        /// inserts the patient built from the study's emergencies. Any failure is wrapped in a
        /// GarbeLor naming the study and the document title, with the original exception as the
        /// inner one.
        /// </summary>
        private XElement GetStudyBasicData(string theStudyTitle, string[] theMultipleEmergencyStressFactorTitles, string theDocumentTitle)
        {
            try
            {
                XElement vMedicalRecord = GetSkeleton("Study", theDocumentTitle);
                SetStudySpecification(vMedicalRecord, theStudyTitle);
                // The study data must be copied before SetEmergencyData runs. Bystanders are
                // appended to Actors here, and the patient is then inserted with AddFirst, which
                // makes it the first Actor that later steps reach through Element("Actor").
                SetMedicalStudyData(vMedicalRecord, MedicalRecordProvider.Instance.GetStudy(theStudyTitle));
                SetEmergencyData(vMedicalRecord, GetEmergencys(theStudyTitle, theMultipleEmergencyStressFactorTitles));
                return vMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor(string.Format("Get study basic data for study title '{0}' and document title '{1}' failed.",
                                                                theStudyTitle,
                                                                theDocumentTitle),
                                              vException);
            }
        }

        #region Get study data page data.

        /// <summary>
        /// Only emergencies are added to Coverage here. On the script path, the Coverage stress
        /// factors come from SetStudyScriptSpecification.
        /// </summary>
        private void SetCoverage(XElement thePatient)
        {
            SetEmergencysCoverage(thePatient);
            SetStressFactorsCoverage(thePatient);
        }

        /// <summary>
        /// Copies the patient's keyword emergency statements into a new Coverage/Emergencys, sorted
        /// by text. Statements that ElementValueEqualityComparer treats as equal are dropped;
        /// Distinct keeps the first of each and preserves the sort order. AddFirst places the list
        /// ahead of any stress factors already in Coverage.
        /// </summary>
        private void SetEmergencysCoverage(XElement thePatient)
        {
            thePatient.Element("Coverage").AddFirst(new XElement("Emergencys",
                                                                    (from aStatement in thePatient.Element("Keywords").Elements("Emergencys").Elements("Statement")
                                                                        orderby aStatement.Value
                                                                        select aStatement).Distinct(new ElementValueEqualityComparer())));
        }

        private void SetStressFactorsCoverage(XElement thePatient)
        { }

        #endregion


        #region Get study script data.

        #region Set sequence coverage.

        /// <summary>
        /// Creates SequenceCoverage under SequenceSummary, so SetStudySummary must add
        /// SequenceSummary first. Locations and Emergencys are inserted with AddFirst and
        /// StressFactors is appended, giving the final order Emergencys, Locations, StressFactors.
        /// </summary>
        private void SetSequenceCoverage(XElement theMedicalRecord)
        {
            theMedicalRecord.Element("SequenceSummary").Add(
                new XElement("SequenceCoverage"));
            SetSequenceLocationsCoverage(theMedicalRecord);
            SetSequenceEmergencysCoverage(theMedicalRecord);
            SetSequenceStressFactorsCoverage(theMedicalRecord);
        }

        /// <summary>
        /// Lists one Statement per Scene location. With more than one, the general allgemein entry
        /// is dropped and each remaining statement gets a Location::&lt;title&gt; Reference; a lone
        /// allgemein is renamed keine. For example, a data page with locations allgemein, Halle and
        /// Park yields Halle and Park with references, while a script narrowed to allgemein yields
        /// just keine.
        /// </summary>
        private void SetSequenceLocationsCoverage(XElement theMedicalRecord)
        {
            theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").AddFirst(new XElement("Locations",
                                                                                                            from aLocation in theMedicalRecord.Element("Scene").Elements("Location")
                                                                                                                select new XElement("Statement",
                                                                                                                                    aLocation.Attribute("Title").Value)));

            // The Scene always holds at least one location, because SetMedicalStudyScene adds the
            // general one and AddLocationData throws if none remain, so First below has an element
            // to read.
            if (theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Elements("Statement").Count() > 1)
            {
                theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Elements("Statement").
                    Where(aStatement => aStatement.Value == "allgemein").Select(aStatement => aStatement).Remove();
                foreach (XElement vStatement in theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Elements("Statement"))
                {
                    vStatement.Add(new XAttribute("Reference", string.Format("Location::{0}", vStatement.Value)));
                }
            }
            // Runs in both cases. After the removal above, the first entry can only be allgemein
            // if it was the sole location.
            if (theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Elements("Statement").First().Value == "allgemein")
                theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Elements("Statement").First().Value = "keine";
        }

        /// <summary>
        /// Gathers the keyword emergencies of every Patient actor, sorted ascending and
        /// deduplicated by value. Keywords must still exist, since this runs after CleanSkeletons.
        /// </summary>
        private void SetSequenceEmergencysCoverage(XElement theMedicalRecord)
        {
            theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").AddFirst(new XElement("Emergencys",
                                                                                                        (from aStatement in
                                                                                                            theMedicalRecord.Element("Actors").Elements("Actor").Where(
                                                                                                                aActor => aActor.Attribute("Part").Value == "Patient")
                                                                                                            .Elements("Keywords").Elements("Emergencys").Elements("Statement")
                                                                                                            orderby aStatement.Value ascending
                                                                                                                select aStatement).Distinct(new ElementValueEqualityComparer())));
        }

        /// <summary>
        /// Adds a merged, sorted and deduplicated list only when some actor has
        /// Coverage/StressFactors, which only the script path creates. keine is removed only when
        /// other titles are present, so it stays as the single entry when no actor has a real
        /// stress factor.
        /// </summary>
        private void SetSequenceStressFactorsCoverage(XElement theMedicalRecord)
        {
            if (theMedicalRecord.Elements("Actors").Elements("Actor").Elements("Coverage").Elements("StressFactors").Any())
            {
                theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Add(
                    new XElement("StressFactors",
                                    (from aStatement in theMedicalRecord.Elements("Actors").Elements("Actor").Elements("Coverage").Elements("StressFactors").Elements("Statement")
                                        orderby aStatement.Value ascending
                                        select aStatement).Distinct(new ElementValueEqualityComparer())));
                if (theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("StressFactors").Elements("Statement").Count() > 1)
                    theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("StressFactors").Elements("Statement").
                        Where(aStatement => aStatement.Value == "keine").Select(aStatement => aStatement).Remove();
            }
        }

        #endregion

        #region Set study summary.

        private void SetStudySummary(XElement theMedicalRecord)
        {
            theMedicalRecord.Add(new XElement("SequenceSummary"));
            SetSequenceCoverage(theMedicalRecord);
            SetStudyMaterialSummary(theMedicalRecord);
        }

        #region Set study material summary.

        /// <summary>
        /// Merges the Material groups of all actors into SequenceMaterial. When no group entries
        /// exist, for example when the patient's Material holds only the Message -, a Message - is
        /// added here as well, so the section is never empty.
        /// </summary>
        private void SetStudyMaterialSummary(XElement theMedicalRecord)
        {
            theMedicalRecord.Element("SequenceSummary").Add(
                new XElement("SequenceMaterial"));
            if (theMedicalRecord.Element("Actors").Elements("Actor").Elements("Material").Any())
            {
                SetStudyMaterialSummaryGroup(theMedicalRecord, "Equipment");
                SetStudyMaterialSummaryGroup(theMedicalRecord, "Requisite");
                SetStudyMaterialSummaryGroup(theMedicalRecord, "MakeUp");
            }
            if (theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Descendants().Count() == 0)
                theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Add(new XElement("Message", "-"));
        }

        /// <summary>
        /// For one group name, copies each distinct statement of that group across all actors,
        /// sorted by text. It then sets Number to how many statements with the same text the actors
        /// list in total. SetMaterial already removes duplicate titles within one actor, so a
        /// single patient gives Number 1 for each entry, and two patients sharing an item would
        /// give 2.
        /// </summary>
        private void SetStudyMaterialSummaryGroup(XElement theMedicalRecord, string theMaterialGroup)
        {
            XElement vSequenceMaterial = theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial");
            if (theMedicalRecord.Element("Actors").Elements("Actor").Elements("Material").Elements(theMaterialGroup).Any())
            {
                vSequenceMaterial.Add(new XElement(theMaterialGroup,
                                                        from aObject in theMedicalRecord.Element("Actors").Elements("Actor").Elements("Material").Elements(theMaterialGroup).Elements("Statement")
                                                                                                .Distinct(new ElementValueEqualityComparer())
                                                                orderby aObject.Value ascending
                                                                select new XElement(aObject)));
                // Counts against the original actor statements, not the deduplicated copies, so
                // the count includes every occurrence.
                foreach (XElement aObjectA in vSequenceMaterial.Element(theMaterialGroup).Elements("Statement"))
                    aObjectA.Add(new XAttribute("Number",
                                                (from aObjectB in theMedicalRecord.Element("Actors").Elements("Actor").Elements("Material").Elements(theMaterialGroup).Elements("Statement")
                                                        where aObjectB.Value == aObjectA.Value
                                                        select aObjectB).Count().ToString()));
            }
        }

        #endregion

        #endregion

        #endregion


        #endregion

        #region Finish Study.

        #region Set weather data.

        /// <summary>
        /// Expects the Weather element from SetWeatherDefault. The Report text is read first, then
        /// ReplaceAll replaces all children and attributes with a Name holding that text, and the
        /// drawing for the same report is appended.
        /// </summary>
        private void SetWeather(XElement theWeather)
        {
            string vReport = theWeather.Element("Report").Value;
            theWeather.ReplaceAll(new XElement("Name", vReport));
            theWeather.Add(new WeatherXamlEngine().GetDrawing(vReport));
        }

        #endregion
        
        #region Set thumsiman data.

        /// <summary>
        /// Appends the figure that GarralioManXamlEngine builds from the patient's Keywords, so the
        /// keywords and the laterality substitution must already be complete.
        /// </summary>
        private void SetGarralioMan(XElement thePatient)
        {
            thePatient.Element("GarralioMan").Add(
                new GarralioManXamlEngine().GetMedicalCaseGarralioMan(thePatient.Element("Keywords")));
        }

        #endregion

        #region Set patient position data.

        private void SetPosition(XElement thePatient, string theQualificationId)
        {
            XElement vPosition = thePatient.Element("Treatment").Element("Position");
            vPosition.Add(new XElement("Reference", 
                                        string.Format("Data\\Procedures\\Text\\{0}", PositionProvider.Instance.GetPositionProcedureFileName(vPosition.Element("Title").Value, theQualificationId))));
            vPosition.Add(new PositionXamlEngine().GetDrawing(vPosition.Element("Title").Value, theQualificationId));
        }

        #region Add supplement positions.

        /// <summary>
        /// Expands each Position found anywhere under Supplements, whose text is a position title,
        /// into the same shape as the treatment position: Title, Id, QualificationId, Size and a
        /// drawing. A missing QualificationId attribute defaults to San.
        /// </summary>
        private void SetSupplementPositions(XElement thePatient)
        {
            foreach (XElement vPosition in thePatient.Element("Supplements").Descendants("Position"))
            {
                string vQualificationId = ((vPosition.Attribute("QualificationId") == null) ?
                                                            ("San") :
                                                                (vPosition.Attribute("QualificationId").Value));
                // The title and qualification are read before RemoveAll clears the element,
                // because RemoveAll drops attributes as well as content.
                string vPositionTitle = vPosition.Value;
                XElement vPositionPack = PositionProvider.Instance.GetPositionByTitle(vPositionTitle);
                vPosition.RemoveAll();
                vPosition.Add(new XElement("Title", vPositionPack.Attribute("Title").Value));
                vPosition.Add(new XElement("Id", vPositionPack.Attribute("Id").Value));
                vPosition.Add(new XElement("QualificationId", vQualificationId));
                vPosition.Add(vPositionPack.Element("Drawings").Element("Drawing").Element("Figure").Element("Size"));
                vPosition.Add(new PositionXamlEngine().GetDrawing(vPosition.Element("Title").Value, vQualificationId));
            }
        }

        #endregion

        #endregion


        #endregion

        #region Get patient.

        #region Get skeletons.

        /// <summary>
        /// Builds the single patient actor from all the study's emergencies. Each step fills its
        /// own part of the skeleton from GetPatientSkeleton. The SetPosition called here is the
        /// overload that picks one position; the other overload adds the Reference and drawing
        /// later.
        /// </summary>
        private XElement GetPatient(IEnumerable<XElement> theEmergencys)
        {
            XElement vPatient = GetPatientSkeleton();
            SetAge(vPatient, theEmergencys);
            SetSex(vPatient, theEmergencys);
            SetKeyWords(vPatient, theEmergencys);
            SetRole(vPatient, theEmergencys);
            SetDiagnostic(vPatient, theEmergencys);
            SetMakeUp(vPatient, theEmergencys);
            SetPosition(vPatient, theEmergencys);
            SetMedicalAid(vPatient, theEmergencys);
            SetMaterial(vPatient, theEmergencys);
            SetSupplements(vPatient, theEmergencys);

            return vPatient;
        }

        #region Key words.

        #region Set key words.

        /// <summary>
        /// Fills the four keyword lists. GetKeyWords reuses this method on a bare Keywords
        /// skeleton, so none of these steps may read other patient sections.
        /// </summary>
        private void SetKeyWords(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetFields(thePatient, theEmergencys);
            SetEmergencys(thePatient, theEmergencys);
            SetBodyRegions(thePatient, theEmergencys);
            SetBodyParts(thePatient, theEmergencys);
        }

        /// <summary>
        /// Field codes are deduplicated by attribute value before lookup, so two emergencies
        /// sharing a Fachgebiet code yield one Statement holding the provider's field title.
        /// </summary>
        private void SetFields(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Keywords").Element("Fields").Add(from aCode in theEmergencys.Elements("SchluesselWoerter").Elements("Fachgebiete").Elements("Fachgebiet").Attributes("Code").Distinct(new AttributeValueEqualityComparer())
                                                                    select new XElement("Statement",
                                                                                        EmergencyEnumerationListProvider.Instance.GetFieldTitle(aCode.Value)));
        }

        /// <summary>
        /// Unlike the other keyword lists, this one is not deduplicated. Each emergency yields one
        /// Statement with its Titel text, plus a Postfix of a space and its Laterality value when
        /// that attribute exists; a null content item adds nothing. Duplicates are dropped later in
        /// the coverage lists.
        /// </summary>
        private void SetEmergencys(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Keywords").Element("Emergencys").Add(from aEmergency in theEmergencys
                                                                        select new XElement("Statement",
                                                                                            (aEmergency.Attribute("Laterality") == null) ?
                                                                                                (null) :
                                                                                                    (new XAttribute("Postfix",
                                                                                                                    string.Format(" {0}", aEmergency.Attribute("Laterality").Value))),
                                                                                            aEmergency.Attribute("Titel").Value));
        }

        /// <summary>
        /// Region codes are deduplicated and stored as raw codes, not looked up the way field codes
        /// are.
        /// </summary>
        private void SetBodyRegions(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Keywords").Element("BodyRegions").Add(from aCode in theEmergencys.Elements("SchluesselWoerter").Elements("KoerperRegionen").Elements("KoerperRegion").Attributes("Code").Distinct(new AttributeValueEqualityComparer())
                                                                            select new XElement("Statement",
                                                                                                aCode.Value));
        }

        /// <summary>
        /// Copies each KoerperTeil as a BodyPart with its Code, Defect and child nodes, then drops
        /// those that BodyPartElementEqualityComparer treats as duplicates. Code and Defect are
        /// required; a missing one makes .Value throw on null.
        /// </summary>
        private void SetBodyParts(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Keywords").Element("BodyParts").Add(
                theEmergencys.Elements("SchluesselWoerter").Elements("KoerperTeile").Elements("KoerperTeil")
                                .Select(aBodyPart => new XElement("BodyPart",
                                                                    new XAttribute("Code", aBodyPart.Attribute("Code").Value),
                                                                    new XAttribute("Defect", aBodyPart.Attribute("Defect").Value),
                                                                    aBodyPart.Nodes()))
                                .Distinct(new BodyPartElementEqualityComparer()));
        }

        #endregion
        
        #endregion


        #endregion

        #region Set patient diagnostic.

        /// <summary>
        /// Results and findings both read only the Befund sections of the emergencies.
        /// </summary>
        private void SetDiagnostic(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetResults(thePatient, theEmergencys);
            SetFindings(thePatient, theEmergencys);
        }

        #region Set supplements.

        /// <summary>
        /// Collects titles only. The content of remarks, glossary entries and abbreviations is
        /// added later by FillSupplements during FinishStudy.
        /// </summary>
        private void SetSupplements(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetRemarks(thePatient, theEmergencys);
            SetGlossary(thePatient, theEmergencys);
            SetAbbreviations(thePatient, theEmergencys);
        }

        #region Set Remarks.

        /// <summary>
        /// Remarks are appended in the order notes, infections, poisonings, fractures.
        /// SortPatientSupplementInformation later reorders them by Title.
        /// </summary>
        private void SetRemarks(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetNotes(thePatient, theEmergencys);
            SetInfections(thePatient, theEmergencys);
            SetPosioning(thePatient, theEmergencys);
            SetFractures(thePatient, theEmergencys);
        }

        /// <summary>
        /// Each distinct Fraktur value is resolved through the provider, and the remark copies the
        /// Title attribute of the returned element. FillPatientFractures later looks the fracture
        /// up again by that title.
        /// </summary>
        private void SetFractures(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XAttribute vFractureAttribute in theEmergencys.Elements("Befund").Elements("Verletzungen").Attributes("Fraktur").Distinct(new AttributeValueEqualityComparer()))
            {
                XAttribute vFractureTitleAttribute = SupplementProvider.Instance.GetFracture(vFractureAttribute.Value).Attribute("Title");
                thePatient.Element("Supplements").Element("Remarks").Add(new XElement("Remark",
                                                                                        new XAttribute("Type", "Fracture"),
                                                                                        new XAttribute(vFractureTitleAttribute)));
            }
        }

        /// <summary>
        /// Notes are deduplicated by Titel, and each remark takes the Title attribute of the
        /// provider's note, which FillPatientNotes later uses as its lookup key.
        /// </summary>
        private void SetNotes(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XElement vNoteElement in theEmergencys.Elements("Anmerkungen").Elements("Anmerkung").Distinct(new TitelAttributeEqualityComparer()))
            {
                XElement vNote = SupplementProvider.Instance.GetNote(vNoteElement.Attribute("Titel").Value);
                thePatient.Element("Supplements").Element("Remarks").Add(new XElement("Remark",
                                                                                        new XAttribute("Type", "Note"),
                                                                                        new XAttribute(vNote.Attribute("Title"))));
            }
        }

        /// <summary>
        /// Infection remarks take their Title from the Name child of the provider element, and
        /// FillPatientInfections later looks them up by that title.
        /// </summary>
        private void SetInfections(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XAttribute vInfection in theEmergencys.Elements("Befund").Elements("Erkrankungen").Attributes("Infektion").Distinct(new AttributeValueEqualityComparer()))
            {
                XElement vInfectionElement = SupplementProvider.Instance.GetInfection(vInfection.Value);
                thePatient.Element("Supplements").Element("Remarks").Add(new XElement("Remark",
                                                                                        new XAttribute("Type", "Infection"),
                                                                                        new XAttribute("Title", vInfectionElement.Element("Name").Value)));
            }
        }

        /// <summary>
        /// Poisoning remarks use the raw Vergiftung value as their Title, with no provider lookup
        /// here; the content comes from GetIntoxication in FillPatientPosioning.
        /// </summary>
        private void SetPosioning(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XAttribute vPoisoning in theEmergencys.Elements("Befund").Elements("Erkrankungen").Attributes("Vergiftung").Distinct(new AttributeValueEqualityComparer()))
            {
                thePatient.Element("Supplements").Element("Remarks").Add(new XElement("Remark",
                                                                                        new XAttribute("Type", "Intoxication"),
                                                                                        new XAttribute("Title", vPoisoning.Value)));
            }
        }

        #endregion

        #region Set gossary.

        /// <summary>
        /// Each distinct Begriff title becomes an empty Entry; FillPatientGlossary adds its content
        /// later.
        /// </summary>
        private void SetGlossary(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XElement vGlossary in theEmergencys.Elements("Glossar").Elements("Begriff").Distinct(new TitelAttributeEqualityComparer()))
            {
                thePatient.Element("Supplements").Element("Glossary").Add(new XElement("Entry",
                                                                                        new XAttribute("Title", vGlossary.Attribute("Titel").Value)));
            }
        }

        #endregion

        #region Set abbreviations.

        /// <summary>
        /// Each distinct Abkuerzung title becomes an empty Abbreviation; FillPatientAbbreviations
        /// adds its content later.
        /// </summary>
        private void SetAbbreviations(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            foreach (XElement vAbbreviation in theEmergencys.Elements("Abkuerzungen").Elements("Abkuerzung").Distinct(new TitelAttributeEqualityComparer()))
            {
                thePatient.Element("Supplements").Element("Abbreviations").Add(new XElement("Abbreviation",
                                                                                            new XAttribute("Title", vAbbreviation.Attribute("Titel").Value)));
            }
        }

        #endregion

        #endregion

        #region Set diagnostic results.
        /// <summary>
        /// Each result group gets one Statement per quantity even when no emergency gives a value,
        /// because an empty value list turns into ohne Befund rather than being skipped.
        /// </summary>
        private void SetResults(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetConsciousness(thePatient, theEmergencys);
            SetRespiration(thePatient, theEmergencys);
            SetCirculation(thePatient, theEmergencys);
        }

        #region Set diagnostic findings.

        /// <summary>
        /// Suspected diagnoses, diseases and injuries are each deduplicated before being turned
        /// into Statements.
        /// </summary>
        private void SetFindings(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            SetReannouncement(thePatient, theEmergencys);
            SetDiseases(thePatient, theEmergencys);
            SetInjurys(thePatient, theEmergencys);
        }

        #region Set reannouncement.

        /// <summary>
        /// Uses the VerdachtsDiagnose attributes of Befund, deduplicated by value. Without any such
        /// attribute, Reannouncement stays empty.
        /// </summary>
        private void SetReannouncement(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Diagnostic").Element("Findings").Element("Reannouncement").Add(
                from aReannouncement in theEmergencys.Elements("Befund").Attributes("VerdachtsDiagnose").Distinct(new AttributeValueEqualityComparer())
                    select new XElement("Statement", aReannouncement.Value));
        }

        #endregion

        #region Set diseases.

        /// <summary>
        /// Reads the Aussage elements under Erkrankungen, deduplicated by Titel; SetInjurys does
        /// the same under Verletzungen.
        /// </summary>
        private void SetDiseases(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Diagnostic").Element("Findings").Element("Diseases").Add(
                from aDisease in theEmergencys.Elements("Befund").Elements("Erkrankungen").Elements("Aussage").Distinct(new TitelAttributeEqualityComparer())
                    select new XElement("Statement", aDisease.Attribute("Titel").Value));
        }

        #endregion

        #region Set injurys.

        private void SetInjurys(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Diagnostic").Element("Findings").Element("Injurys").Add(
                from aInjury in theEmergencys.Elements("Befund").Elements("Verletzungen").Elements("Aussage").Distinct(new TitelAttributeEqualityComparer())
                    select new XElement("Statement", aInjury.Attribute("Titel").Value));
        }

        #endregion

        #endregion


        #region Set consciousness diagnostic result.

        /// <summary>
        /// Each quantity uses the values from all emergencies, deduplicated by text. Lage and
        /// Schmerzen resolve conflicts through their own ranking normalisers, while Pupillen uses
        /// GetNormalizedValue, which reports ?? for two different values.
        /// </summary>
        private void SetConsciousness(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Diagnostic").Element("Results").Element("Consciousness").Add(
                GetNormalizedPatientDiagnosticResultConsciousnessStateStatement(
                            theEmergencys.Elements("Befund").Elements("Bewusstsein").Elements("Lage").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Lage:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Consciousness").Add(
                GetNormalizedPatientDiagnosticResultConsciousnessPainStatement(
                            theEmergencys.Elements("Befund").Elements("Bewusstsein").Elements("Schmerzen").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Schmerzen:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Consciousness").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Bewusstsein").Elements("Pupillen").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Pupillen:",
                            null));
        }

        #endregion

        #region Set respiration diagnostic result.

        private void SetRespiration(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            // Frequenz values get the Postfix 1/min; the other respiration quantities carry no
            // unit.
            thePatient.Element("Diagnostic").Element("Results").Element("Respiration").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Atmung").Elements("Lage").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Lage:", 
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Respiration").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Atmung").Elements("Frequenz").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Frequenz:",
                            "1/min"));
            thePatient.Element("Diagnostic").Element("Results").Element("Respiration").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Atmung").Elements("Rhythmus").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Rhythmus:", 
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Respiration").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Atmung").Elements("Geraeusch").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Geräusch:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Respiration").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Atmung").Elements("Bewegung").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Bewegung:",
                            null));
        }

        #endregion

        #region Set circulation diagnostic result.

        private void SetCirculation(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            // Units are attached only to Frequenz (1/min), Blutsauerstoff (%), Blutzucker
            // (mg/100ml) and Temperatur (°C).
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Lage").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Lage:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Frequenz").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Frequenz:",
                            "1/min"));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Rhythmus").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Rhythmus:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Blutdruck").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Blutdruck:",
                            null));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Blutsauerstoff").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Blutsauerstoff:",
                            "%"));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Blutzucker").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Blutzucker:",
                            "mg/100ml"));
            thePatient.Element("Diagnostic").Element("Results").Element("Circulation").Add(
                GetNormalizedPatientDiagnosticResultStatement(
                            theEmergencys.Elements("Befund").Elements("Kreislauf").Elements("Temperatur").Distinct(new ElementValueEqualityComparer()).Select(aLage => aLage.Value).ToList(),
                            "Temperatur:",
                            "°C"));
        }

        #endregion


        #region Normalized results.

        /// <summary>
        /// Turns the normalised consciousness state into a Statement labelled with the Prefix. The
        /// value - means no emergency gave a state; it is shown as ohne Befund with ValueDecoration
        /// Inconspicuous and no Postfix. ?? and null are passed through as text.
        /// </summary>
        private XElement GetNormalizedPatientDiagnosticResultConsciousnessStateStatement(IList<string> theValues, string thePrefix, string thePostfix)
        {
            string vValue = GetNormalizedPatientDiagnosticResultConsciousnessStateValue(theValues);
            if (vValue == "-")
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    new XAttribute("ValueDecoration", "Inconspicuous"),
                                    "ohne Befund");
            else
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    ((thePostfix == null) ? (null) : (new XAttribute("Postfix", thePostfix))),
                                    vValue);
        }

        /// <summary>
        /// Same output shape as the consciousness statement, but the value comes from the pain
        /// ranking.
        /// </summary>
        private XElement GetNormalizedPatientDiagnosticResultConsciousnessPainStatement(IList<string> theValues, string thePrefix, string thePostfix)
        {
            string vValue = GetNormalizedPatientDiagnosticResultConsciousnessPainValue(theValues);
            if (vValue == "-")
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    new XAttribute("ValueDecoration", "Inconspicuous"),
                                    "ohne Befund");
            else
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    ((thePostfix == null) ? (null) : (new XAttribute("Postfix", thePostfix))),
                                    vValue);
        }

        /// <summary>
        /// General form used by most result quantities. For example, Frequenz values [-, 16] give
        /// Statement 16 with Prefix Frequenz: and Postfix 1/min, an empty list gives ohne Befund,
        /// and [12, 16] gives ??.
        /// </summary>
        private XElement GetNormalizedPatientDiagnosticResultStatement(IList<string> theValues, string thePrefix, string thePostfix)
        {
            string vValue = GetNormalizedValue(theValues);
            if (vValue == "-")
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    new XAttribute("ValueDecoration", "Inconspicuous"),
                                    "ohne Befund");
            else
                return new XElement("Statement",
                                    new XAttribute("Prefix", thePrefix),
                                    ((thePostfix == null) ? (null) : (new XAttribute("Postfix", thePostfix))),
                                    vValue);
        }

        #endregion

        #endregion


        #region Set patient medical aid.

        /// <summary>
        /// Builds the list in a detached MedicalAid element, then copies its Statements into
        /// Treatment/MedicalAid. The first Massnahmen set is taken whole. Later sets add only
        /// entries whose title and qualification are not yet present, inserted at fixed anchor
        /// statements. First throws when no emergency has a Massnahmen element.
        /// </summary>
        private void SetMedicalAid(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            IEnumerable<XElement> vSets = theEmergencys.Elements("Massnahmen");
            XElement vMedicalAid = new XElement("MedicalAid");
            SetMedicalAidFirstSet(vMedicalAid, vSets.First());
            // Each later set is merged qualification by qualification in the order EH, San, RD, so
            // an entry added by one step can serve as an anchor for the next.
            foreach (XElement vSet in vSets.Skip(1))
            {
                SetEhMedicalAidByNotFirstSet(vMedicalAid, vSet);
                SetSanMedicalAidByNotFirstSet(vMedicalAid, vSet);
                SetRdMedicalAidByNotFirstSet(vMedicalAid, vSet);
            }
            thePatient.Element("Treatment").Element("MedicalAid").Add(vMedicalAid.Elements("Statement"));
        }

        private void SetMedicalAidFirstSet(XElement theMedicalAid, XElement theMedicalAidSet)
        {
            theMedicalAid.Add(theMedicalAidSet.Elements("Massnahme").Select(aSetStatement => 
                                            new XElement("Statement",
                                                            new XAttribute("Qualification", aSetStatement.Attribute("Qualifikation").Value),
                                                            (aSetStatement.Attribute("Referenz") == null) ? null : new XAttribute("Reference", aSetStatement.Attribute("Referenz").Value),
                                                            new XAttribute("Postfix", string.Format(" ({0})", aSetStatement.Attribute("Qualifikation").Value)),
                                                            aSetStatement.Attribute("Titel").Value)));
        }

        /// <summary>
        /// An EH entry from a later set is inserted before the first statement whose text is
        /// Vitalfunktionen überwachen. First throws when no such statement exists.
        /// </summary>
        private void SetEhMedicalAidByNotFirstSet(XElement theMedicalAid, XElement theMedicalAidSet)
        {
            foreach (XElement aSetStatement in theMedicalAidSet.Elements("Massnahme").Where(aMassnahme => aMassnahme.Attribute("Qualifikation").Value == "EH"))
            {
                if (theMedicalAid.Elements("Statement").Where(aStatement => 
                                                                    aStatement.Value == aSetStatement.Attribute("Titel").Value &&
                                                                    aStatement.Attribute("Qualification").Value == "EH").Count() == 0)
                    theMedicalAid.Elements("Statement").Where(
                                    aStatement => aStatement.Value == "Vitalfunktionen überwachen").First().AddBeforeSelf(
                                            new XElement("Statement",
                                                            new XAttribute("Qualification", "EH"),
                                                            (aSetStatement.Attribute("Referenz") == null) ? null : new XAttribute("Reference", aSetStatement.Attribute("Referenz").Value),
                                                            new XAttribute("Postfix", " (EH)"),
                                                            aSetStatement.Attribute("Titel").Value));
            }
        }

        /// <summary>
        /// A San entry from a later set is inserted before the first RD statement, so it stays
        /// ahead of all RD entries. First throws when no RD statement exists.
        /// </summary>
        private void SetSanMedicalAidByNotFirstSet(XElement theMedicalAid, XElement theMedicalAidSet)
        {
            foreach (XElement aSetStatement in theMedicalAidSet.Elements("Massnahme").Where(aMassnahme => aMassnahme.Attribute("Qualifikation").Value == "San"))
            {
                if (theMedicalAid.Elements("Statement").Where(aStatement => 
                                                                    aStatement.Value == aSetStatement.Attribute("Titel").Value &&
                                                                    aStatement.Attribute("Qualification").Value == "San").Count() == 0)
                    theMedicalAid.Elements("Statement").Where(
                                    aStatement => aStatement.Attribute("Qualification").Value == "RD").First().AddBeforeSelf(
                                            new XElement("Statement",
                                                            new XAttribute("Qualification", "San"),
                                                            (aSetStatement.Attribute("Referenz") == null) ? null : new XAttribute("Reference", aSetStatement.Attribute("Referenz").Value),
                                                            new XAttribute("Postfix", " (San)"),
                                                            aSetStatement.Attribute("Titel").Value));
            }
        }

        /// <summary>
        /// An RD entry from a later set goes before the first statement containing Patienten ins
        /// Fahrzeug when one exists. Otherwise it is appended at the end, and in that branch it
        /// gets no Postfix.
        /// </summary>
        private void SetRdMedicalAidByNotFirstSet(XElement theMedicalAid, XElement theMedicalAidSet)
        {
            foreach (XElement aSetStatement in theMedicalAidSet.Elements("Massnahme").Where(aMassnahme => aMassnahme.Attribute("Qualifikation").Value == "RD"))
            {
                if (theMedicalAid.Elements("Statement").Where(aStatement => 
                                                                    aStatement.Value == aSetStatement.Attribute("Titel").Value &&
                                                                    aStatement.Attribute("Qualification").Value == "RD").Count() == 0)
                    if (theMedicalAid.Elements("Statement").Where(
                                    aStatement => aStatement.Value.Contains("Patienten ins Fahrzeug")
                                                                        ).Any())
                    {
                        theMedicalAid.Elements("Statement").Where(
                                        aStatement => aStatement.Value.Contains("Patienten ins Fahrzeug")
                                                            ).First().AddBeforeSelf(
                                                new XElement("Statement",
                                                                new XAttribute("Qualification", "RD"),
                                                                (aSetStatement.Attribute("Referenz") == null) ? null : new XAttribute("Reference", aSetStatement.Attribute("Referenz").Value),
                                                                new XAttribute("Postfix", " (RD)"),
                                                                aSetStatement.Attribute("Titel").Value));
                    }
                    else
                    {
                        theMedicalAid.Add(new XElement("Statement",
                                                            new XAttribute("Qualification", "RD"),
                                                            (aSetStatement.Attribute("Referenz") == null) ? null : new XAttribute("Reference", aSetStatement.Attribute("Referenz").Value),
                                                            aSetStatement.Attribute("Titel").Value));
                    }
            }
        }

        #endregion


        #region Set patient mack up.

        /// <summary>
        /// Builds MakeUp from the Darstellung instructions, deduplicated by Titel, carrying over
        /// any Survey and mSTaRT attributes.
        /// </summary>
        private void SetMakeUp(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            IEnumerable<XElement> vMakeUp = theEmergencys.Elements("Patient").Elements("Mime").Elements("Darstellung").Elements("Anweisung").Distinct(new TitelAttributeEqualityComparer()).Select(
                                                                        aStatement => new XElement("Statement",
                                                                                                    aStatement.Attribute("Titel").Value,
                                                                                                    (aStatement.Attribute("Survey") == null) ? null : new XAttribute(aStatement.Attribute("Survey")),
                                                                                                    (aStatement.Attribute("mSTaRT") == null) ? null : new XAttribute(aStatement.Attribute("mSTaRT"))));
            // MakeUp is created only when there is at least one entry, and it is inserted before
            // Role, so Acting reads MakeUp, then Role.
            if (vMakeUp.Any())
                thePatient.Element("Acting").Element("Role").AddBeforeSelf(new XElement("MakeUp", vMakeUp));
        }

        #endregion

        #region Set patient role.

        /// <summary>
        /// Role statements come from the Rolle instructions, deduplicated by Titel, with Survey and
        /// mSTaRT carried over. The posture statements among them are then merged into one.
        /// </summary>
        private void SetRole(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            thePatient.Element("Acting").Element("Role").Add(theEmergencys.Elements("Patient").Elements("Mime").Elements("Rolle").Elements("Anweisung").Distinct(new TitelAttributeEqualityComparer()).Select(
                                                                aStatement => new XElement("Statement",
                                                                                                    aStatement.Attribute("Titel").Value,
                                                                                                    (aStatement.Attribute("Survey") == null) ? null : new XAttribute(aStatement.Attribute("Survey")),
                                                                                                    (aStatement.Attribute("mSTaRT") == null) ? null : new XAttribute(aStatement.Attribute("mSTaRT")))));
            NormalizePatientRolePatientPosition(thePatient.Element("Acting").Element("Role"));
        }

        /// <summary>
        /// Collapses the posture statements steht, sitzt and liegt into one Statement placed first
        /// in Role. If none exists, steht is still added, without mSTaRT, so Role is never empty
        /// after this step.
        /// </summary>
        private void NormalizePatientRolePatientPosition(XElement thePatientRole)
        {
            IEnumerable<XElement> vPatientPositionStatements = thePatientRole.Elements("Statement").Where(aStatement => aStatement.Value == "steht" || aStatement.Value == "sitzt" || aStatement.Value == "liegt");
            // Both lists are built with ToList before Remove. The posture query is lazy and would
            // yield nothing once its elements are detached.
            IList<string> vPatientPositions = vPatientPositionStatements.Select(aPatientPositionStatement => aPatientPositionStatement.Value).ToList();
            IList<string> vMStartStatus = vPatientPositionStatements.Where(aPatientPositionStatement => aPatientPositionStatement.Attribute("mSTaRT") != null).Select(
                                                                                            aPatientPositionStatement => aPatientPositionStatement.Attribute("mSTaRT").Value).ToList();
            vPatientPositionStatements.Remove();

            thePatientRole.AddFirst(new XElement("Statement",
                                                    GetNormalizedPatientRolePatientPosition(vPatientPositions),
                                                    GetNormalizedMStartStatus(vMStartStatus)));
        }

        /// <summary>
        /// Checks liegt first, then sitzt, and falls back to steht. For example, [steht, liegt]
        /// gives liegt, and an empty list gives steht.
        /// </summary>
        private string GetNormalizedPatientRolePatientPosition(IList<string> thePatientPositions)
        {
            if (thePatientPositions.Contains("liegt")) return "liegt";
            else if (thePatientPositions.Contains("sitzt")) return "sitzt";
            else return "steht";
        }

        /// <summary>
        /// Collapses several mSTaRT values into one. The order checked here is schwarz, blau-IV,
        /// rot-I, gelb-II, gruen-III, which differs from the order in
        /// GetMstartStatusStatementWithHighestPriority: blau-IV outranks rot-I here but not there.
        /// An empty list gives null, so no attribute is added. If the list is non-empty but holds
        /// none of the five known values, the first entry is reported in the exception.
        /// </summary>
        private XAttribute GetNormalizedMStartStatus(IList<string> theMStartStatuss)
        {
            // The list holds mSTaRT values only from posture statements that carried the
            // attribute, so it is empty whenever none of them did.
            if (theMStartStatuss.Count == 0) return null;
            else if (theMStartStatuss.Contains("schwarz")) return new XAttribute("mSTaRT", "schwarz");
            else if (theMStartStatuss.Contains("blau-IV")) return new XAttribute("mSTaRT", "blau-IV");
            else if (theMStartStatuss.Contains("rot-I")) return new XAttribute("mSTaRT", "rot-I");
            else if (theMStartStatuss.Contains("gelb-II")) return new XAttribute("mSTaRT", "gelb-II");
            else if (theMStartStatuss.Contains("gruen-III")) return new XAttribute("mSTaRT", "gruen-III");
            else throw new ArgumentOutOfRangeException(string.Format("mSTaRT := '{0}' (expected  {{'schwarz', 'blau-IV', 'rot-I', 'gelb-II', 'gruen-III'}}).",
                                                                                theMStartStatuss[0]));
        }

        #endregion
        

        #region Set position.

        /// <summary>
        /// Chooses one treatment position. Distinct Lagerung entries, by Titel, are mapped through
        /// their Bild id to provider positions, ordered descending with the provider's
        /// PositionWeightingComparer, and the first is kept. Indexing [0] throws when no emergency
        /// has a Lagerung. Title, Id and the Figure Size of the first drawing are copied into
        /// Treatment/Position.
        /// </summary>
        private void SetPosition(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            XElement[] vPositions = new XElement[] {  (from aPosition in (from aPosition in theEmergencys.Elements("Massnahmen").Elements("Lagerung") select aPosition).Distinct(new TitelAttributeEqualityComparer()) select PositionProvider.Instance.GetPositionById(aPosition.Attribute("Bild").Value)).OrderByDescending(aPosition => aPosition, PositionProvider.Instance.PositionWeightingComparer).ToArray()[0] };
            thePatient.Element("Treatment").Element("Position").Add(new XElement("Title", vPositions[0].Attribute("Title").Value));
            thePatient.Element("Treatment").Element("Position").Add(new XElement("Id", vPositions[0].Attribute("Id").Value));
            thePatient.Element("Treatment").Element("Position").Add(vPositions[0].Element("Drawings").Element("Drawing").Element("Figure").Element("Size"));
        }

        #endregion

        #region Set sex.

        /// <summary>
        /// A single distinct value is used as is. - means unknown, and no Sex is added. Conflicting
        /// values produce ??, which is added.
        /// </summary>
        private void SetSex(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            string vSex = GetNormalizedValue(theEmergencys.Elements("Patient").Elements("Mime").Attributes("Geschlecht").Distinct(new AttributeValueEqualityComparer()).Select(aGeschlecht => aGeschlecht.Value).ToList());
            if (vSex != "-") thePatient.Element("Person").Add(new XElement("Sex", new XElement("Statement", vSex)));
        }

        #endregion

        #region Set age.

        /// <summary>
        /// Same rule as SetSex, with the Postfix " Jahre"; for example, Alter values [-, 45] give
        /// 45 Jahre.
        /// </summary>
        private void SetAge(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            string vAge = GetNormalizedValue(theEmergencys.Elements("Patient").Elements("Mime").Attributes("Alter").Distinct(new AttributeValueEqualityComparer()).Select(aAlter => aAlter.Value).ToList());
            if (vAge != "-") thePatient.Element("Person").Add(new XElement("Age",
                                                                            new XElement("Statement",
                                                                                            new XAttribute("Postfix", " Jahre"),
                                                                                            vAge)));
        }

        #endregion


        #region Normalized patient data.

        /// <summary>
        /// Reduces a list of distinct values to one string. Null gives the text null, and the
        /// placeholder - is removed once. No remaining values give -, exactly one gives that value,
        /// and more than one give ??. The removal changes the list it is given, and callers pass
        /// fresh ToList results.
        /// </summary>
        private string GetNormalizedValue(IList<string> theValues)
        {
            if (theValues == null) return "null";
            else
            {
                if (theValues.Contains("-")) theValues.Remove("-");
                if (theValues.Count == 0) return "-";
                else if (theValues.Count != 1) return "??";
                else return theValues[0];
            }
        }

        /// <summary>
        /// Checks, in order, narkotisiert, bewusstlos, sediert, getrübt, desorientiert and
        /// orientiert, and returns the first one present. For example, [orientiert, bewusstlos]
        /// gives bewusstlos, and a list holding only an unrecognised value gives ??.
        /// </summary>
        private string GetNormalizedPatientDiagnosticResultConsciousnessStateValue(IList<string> theValues)
        {
            if (theValues == null) return "null";
            else
            {
                if (theValues.Contains("-")) theValues.Remove("-");
                if (theValues.Count == 0) return "-";
                else if (theValues.Contains("narkotisiert")) return "narkotisiert";
                else if (theValues.Contains("bewusstlos")) return "bewusstlos";
                else if (theValues.Contains("sediert")) return "sediert";
                else if (theValues.Contains("getrübt")) return "getrübt";
                else if (theValues.Contains("desorientiert")) return "desorientiert";
                else if (theValues.Contains("orientiert")) return "orientiert";
                else return "??";
            }
        }

        /// <summary>
        /// As for consciousness, conflicting pain values resolve to the most severe, checked from
        /// unerträglich down to keine. Unknown values give "??".
        /// </summary>
        private string GetNormalizedPatientDiagnosticResultConsciousnessPainValue(IList<string> theValues)
        {
            // Null gives the text null. After - is removed, an empty list gives -, which the
            // statement builder turns into ohne Befund.
            if (theValues == null) return "null";
            else
            {
                if (theValues.Contains("-")) theValues.Remove("-");
                if (theValues.Count == 0) return "-";
                else if (theValues.Contains("unerträglich")) return "unerträglich";
                else if (theValues.Contains("sehr stark")) return "sehr stark";
                else if (theValues.Contains("stark")) return "stark";
                else if (theValues.Contains("mäßig")) return "mäßig";
                else if (theValues.Contains("leicht")) return "leicht";
                else if (theValues.Contains("keine")) return "keine";
                else if (theValues.Contains("nicht beurteilbar")) return "nicht beurteilbar";
                else return "??";
            }
        }

        #endregion

        #endregion


        #region Set patient material.

        /// <summary>
        /// With no Material in any emergency, the section gets a Message -. Otherwise up to three
        /// groups are added, each deduplicated by Titel: Equipment from Ausruestung, with
        /// Qualification and a Postfix such as " (San)"; Requisite from Requisiten; and MakeUp from
        /// RUD. Each statement copies an optional Bild as Image and Referenz as Reference.
        /// </summary>
        private void SetMaterial(XElement thePatient, IEnumerable<XElement> theEmergencys)
        {
            XElement vMaterial = thePatient.Element("Material");
            if (theEmergencys.Elements("Material").Count() == 0)
            {
                thePatient.Element("Material").Add(new XElement("Message", "-"));
            }
            else
            {
                if (theEmergencys.Elements("Material").Elements("Ausruestung").Any()) vMaterial.Add(new XElement("Equipment",
                                                                                                        theEmergencys.Elements("Material").Elements("Ausruestung").Elements("Gegenstand").Distinct(new TitelAttributeEqualityComparer()).Select(
                                                                                                            aObject => new XElement("Statement",
                                                                                                                                        new XAttribute("Qualification", aObject.Attribute("Qualifikation").Value),
                                                                                                                                        (aObject.Attribute("Bild") != null) ? new XAttribute("Image", aObject.Attribute("Bild").Value) : null,
                                                                                                                                        (aObject.Attribute("Referenz") != null) ? new XAttribute("Reference", aObject.Attribute("Referenz").Value) : null,
                                                                                                                                        new XAttribute("Postfix", string.Format(" ({0})", aObject.Attribute("Qualifikation").Value)),
                                                                                                                                        aObject.Attribute("Titel").Value))));
                if (theEmergencys.Elements("Material").Elements("Requisiten").Any()) vMaterial.Add(new XElement("Requisite",
                                                                                                        theEmergencys.Elements("Material").Elements("Requisiten").Elements("Gegenstand").Distinct(new TitelAttributeEqualityComparer()).Select(
                                                                                                            aObject => new XElement("Statement",
                                                                                                                                        (aObject.Attribute("Bild") != null) ? new XAttribute("Image", aObject.Attribute("Bild").Value) : null,
                                                                                                                                        (aObject.Attribute("Referenz") != null) ? new XAttribute("Reference", aObject.Attribute("Referenz").Value) : null,
                                                                                                                                        aObject.Attribute("Titel").Value))));
                if(theEmergencys.Elements("Material").Elements("RUD").Any()) vMaterial.Add(new XElement("MakeUp", theEmergencys.Elements("Material").Elements("RUD").Elements("Gegenstand").Distinct(new TitelAttributeEqualityComparer())
                        .Select(aObject => new XElement("Statement",
                                                            (aObject.Attribute("Bild") != null) ? new XAttribute("Image", aObject.Attribute("Bild").Value) : null,
                                                            (aObject.Attribute("Referenz") != null) ? new XAttribute("Reference", aObject.Attribute("Referenz").Value) : null,
                                                            aObject.Attribute("Titel").Value))));
            }
        }

        #endregion

        #endregion


        #region Get patient list.

        /// <summary>
        /// Loads the study's emergencies from the provider, passing the stress factor titles along.
        /// It resolves %LR% in each emergency that has a Laterality attribute, using that
        /// emergency's own value, before the patient copies any text from them.
        /// </summary>
        private IEnumerable<XElement> GetEmergencys(string theStudyTitle, string[] theMultipleEmergencyStressFactorTitles)
        {
            IEnumerable<XElement> vEmergencys = MedicalRecordProvider.Instance.GetEmergencys(theStudyTitle, theMultipleEmergencyStressFactorTitles);
            foreach (XElement vEmergency in vEmergencys)
            {
                if (vEmergency.Attribute("Laterality") != null)
                    SetLaterality(vEmergency, vEmergency.Attribute("Laterality").Value);
            }
            return vEmergencys;
        }

        /// <summary>
        /// AddFirst puts the patient ahead of the bystander actors already added by
        /// SetMedicalStudyBystanders.
        /// </summary>
        private void SetEmergencyData(XElement theMedicalRecord, IEnumerable<XElement> theEmergencys)
        {
            theMedicalRecord.Element("Actors").AddFirst(GetPatient(theEmergencys));
        }

        #endregion

        #region Get study data.

        /// <summary>
        /// Copies the study-wide sections from the provider's study element; each step writes to
        /// its own section of the skeleton.
        /// </summary>
        private void SetMedicalStudyData(XElement theMedicalRecord, XElement theStudy)
        {
            SetMedicalStudyAnnouncements(theMedicalRecord, theStudy);
            SetMedicalStudyScene(theMedicalRecord, theStudy);
            SetMedicalStudyBystanders(theMedicalRecord, theStudy);
            SetMedicalStudyComments(theMedicalRecord, theStudy);
            SetMedicalStudyHistory(theMedicalRecord, theStudy);
        }

        #region Set history.

        /// <summary>
        /// Each Historie/Version becomes a Version with Release, Author, Date and Remark
        /// statements. The attributes Release, Autor, Datum and Bemerkung are all required; a
        /// missing one makes .Value throw on null.
        /// </summary>
        private void SetMedicalStudyHistory(XElement theMedicalRecord, XElement theStudy)
        {
            theMedicalRecord.Element("History").Add(from aVersion in theStudy.Element("Historie").Elements("Version") 
                                                        select new XElement("Version",
                                                                                new XElement("Release", new XElement("Statement", aVersion.Attribute("Release").Value)),
                                                                                new XElement("Author", new XElement("Statement", aVersion.Attribute("Autor").Value)),
                                                                                new XElement("Date", new XElement("Statement", aVersion.Attribute("Datum").Value)),
                                                                                new XElement("Remark", new XElement("Statement", aVersion.Attribute("Bemerkung").Value))));
        }

        #endregion

        #region Set actors.

        /// <summary>
        /// Runs only when the study has a Mimen element. Each Mime becomes a Bystander actor titled
        /// by its Rolle attribute. Alter and Geschlecht are required; a - value omits Age or Sex.
        /// Acting/Role is created only when the Mime has a Rolle child, whose Anweisung titles
        /// become plain Statements without the attributes the patient's role keeps.
        /// </summary>
        private void SetMedicalStudyBystanders(XElement theMedicalRecord, XElement theStudy)
        {
            if (theStudy.Element("Mimen") != null) theMedicalRecord.Element("Actors").Add(
                                                                from aActor in theStudy.Element("Mimen").Elements("Mime")
                                                                    select new XElement("Actor",
                                                                                        new XAttribute("Part", "Bystander"),
                                                                                        new XAttribute("Title", aActor.Attribute("Rolle").Value),
                                                                                        new XElement("Person",
                                                                                                        ((aActor.Attribute("Alter").Value != "-") ?
                                                                                                            (new XElement("Age",
                                                                                                                            new XElement("Statement",
                                                                                                                                            new XAttribute("Postfix", " Jahre"),
                                                                                                                                            aActor.Attribute("Alter").Value))) :
                                                                                                                (null)),
                                                                                                        ((aActor.Attribute("Geschlecht").Value != "-") ?
                                                                                                            (new XElement("Sex",
                                                                                                                            new XElement("Statement",
                                                                                                                                            aActor.Attribute("Geschlecht").Value))) :
                                                                                                                (null))),
                                                                                       ((aActor.Element("Rolle") != null) ? new XElement("Acting",
                                                                                                                                        new XElement("Role",
                                                                                                                                            from aStatement in aActor.Element("Rolle").Elements("Anweisung")
                                                                                                                                                select new XElement("Statement",
                                                                                                                                                                    aStatement.Attribute("Titel").Value))) : (null))));

        }

        #region Set scene.

        /// <summary>
        /// Builds the Scene locations. First comes a general location titled allgemein, from the
        /// study's single SituationVorOrt (Single throws on zero or several), with placeholder
        /// Class and Area of -. Then, when Notfallorte exists, one location per Notfallort follows,
        /// sorted by the provider's location title and holding one Message per Aussage.
        /// </summary>
        private void SetMedicalStudyScene(XElement theMedicalRecord, XElement theStudy)
        {
            theMedicalRecord.Element("Scene").AddFirst(
                (from aScene in theStudy.Elements("SituationVorOrt")
                        select new XElement("Location",
                                            new XAttribute("Title", "allgemein"),
                                            new XAttribute("Class", "-"),
                                            new XAttribute("Area", "-"),
                                            new XAttribute("Location", "none"),
                                            new XAttribute("IconsRootDirectoryPath", PathProvider.Instance.IconsDirectoryPath),
                                            new XElement("Message",
                                                            aScene.Value))).Single());

            if (theStudy.Element("Notfallorte") != null)
            {
                theMedicalRecord.Element("Scene").Add(
                        from aLocation in theStudy.Element("Notfallorte").Elements("Notfallort").OrderBy(aLocation => MedicalRecordProvider.Instance.GetLocationTitle(aLocation.Attribute("Name")).Value)
                            select new XElement("Location",
                                                GetSceneLocationAttributes(aLocation),
                                                from aStatement in aLocation.Element("SituationVorOrt").Elements("Aussage")
                                                    select GetSceneLocationMessage(aStatement)));
            }
        }

        /// <summary>
        /// Assembles a scene location's attributes from two sources: the study's Notfallort, for
        /// Name and an optional Einsatzart, and the provider's LocationsData, for Area and Class.
        /// Address is read from the LocationsData root, so every location gets the same one. Any
        /// failure is rethrown as a GarbeLor naming the location.
        /// </summary>
        private IEnumerable<XAttribute> GetSceneLocationAttributes(XElement theLocation)
        {
            try
            {
                IList<XAttribute> vAttributes = new List<XAttribute>();
                vAttributes.Add(new XAttribute("Title", MedicalRecordProvider.Instance.GetLocationTitle(theLocation.Attribute("Name")).Value));
                if (MedicalRecordProvider.Instance.LocationsData.Attribute("Address") != null)
                    vAttributes.Add(new XAttribute("Address", MedicalRecordProvider.Instance.LocationsData.Attribute("Address").Value));
                // Single throws when the Name is missing from LocationsData or listed twice there.
                // The same lookup is repeated for Class on the next line.
                vAttributes.Add(new XAttribute("Area", MedicalRecordProvider.Instance.LocationsData.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Name").Value == theLocation.Attribute("Name").Value).Single().Element("Area").Value));
                vAttributes.Add(new XAttribute("Class", MedicalRecordProvider.Instance.LocationsData.Elements("Notfallort").Where(aLocation => aLocation.Attribute("Name").Value == theLocation.Attribute("Name").Value).Single().Element("Class").Value));
                if (theLocation.Attribute("Einsatzart") != null)
                    vAttributes.Add(new XAttribute(theLocation.Attribute("Einsatzart")));
                vAttributes.Add(new XAttribute("IconsRootDirectoryPath", PathProvider.Instance.IconsDirectoryPath));
                vAttributes.Add(new XAttribute("Location", theLocation.Attribute("Name").Value));
                return vAttributes;
            }
            catch(Exception vException)
            {
                throw new GarbeLor(string.Format("Get scene attributes from location with ID '{0}' failed.",
                                                                theLocation.Attribute("Name").Value),
                                                vException);
            }
        }

        /// <summary>
        /// Builds one Message from an Aussage. With Referenz, the news-cutting reference is added
        /// and the text becomes &lt;statement&gt; - &lt;cutting title&gt;. With BildDateiName, a
        /// LocationSceneImageFilePath attribute is added and the text is kept. Otherwise only the
        /// text is copied. Referenz wins when both attributes are present.
        /// </summary>
        private XElement GetSceneLocationMessage(XElement theStatement)
        {
            var vMessage = new XElement("Message");
            if (theStatement.Attribute("Referenz") != null)
            {
                vMessage.Add(NewsCuttingProvider.Instance.GetNewsCuttingsReference(string.Format("{0}\\{1}",
                                                                                                    NewsCuttingProvider.Instance.NewsCuttingsDirectoryPath,
                                                                                                    theStatement.Attribute("Referenz").Value)));
                vMessage.Value = string.Format("{0} - {1}", theStatement.Value, NewsCuttingProvider.Instance.GetNewsCuttingsTitle(theStatement.Attribute("Referenz").Value));
            }
            else if (theStatement.Attribute("BildDateiName") != null)
            {
                // Ancestors("Fallbeispiel").Single() requires the statement to sit under exactly
                // one Fallbeispiel. Its DataFilePath attribute may be absent, which the path
                // helper handles.
                vMessage.Add(new XAttribute("LocationSceneImageFilePath", GetLocationSceneImageFilePath(
                                                                                theStatement.Attribute("BildDateiName").Value,
                                                                                theStatement.Ancestors("Fallbeispiel").Single().Attribute("DataFilePath"))));
                vMessage.Value = theStatement.Value;
            }
            else
            {
                vMessage.Value = theStatement.Value;
            }
            return vMessage;
        }

        /// <summary>
        /// Places the scene image in the same directory as the study's data file when DataFilePath
        /// is given. Otherwise it uses Data\Studys\Images below the images root. FileInfo.FullName
        /// returns an absolute, normalised path.
        /// </summary>
        private string GetLocationSceneImageFilePath(string theSceneImageFileName, XAttribute theStudyDataFilePath)
        {
            FileInfo vImageFileInfo = null;

            if (theStudyDataFilePath != null)
            {
                FileInfo vStudyFileInfo = new FileInfo(theStudyDataFilePath.Value);
                vImageFileInfo = new FileInfo(string.Format("{0}\\{1}", vStudyFileInfo.DirectoryName, theSceneImageFileName));
            }
            else
            {
                vImageFileInfo = new FileInfo(string.Format("{0}\\Data\\Studys\\Images\\{1}", PathProvider.Instance.ImagesRootDirectoryPath, theSceneImageFileName));
            }

            return vImageFileInfo.FullName;
        }

        #endregion

        #region Set announcements.

        /// <summary>
        /// Requires the study's Meldung element. Every Lage becomes an Announcement with its
        /// Qualifikation as Qualification, whatever the provider returns for that qualification's
        /// title, and the Lage text as Message.
        /// </summary>
        private void SetMedicalStudyAnnouncements(XElement theMedicalRecord, XElement theStudy)
        {
            theMedicalRecord.Element("Announcements").Add(from aAnnouncement in theStudy.Element("Meldung").Elements("Lage")
                                                                select new XElement("Announcement", 
                                                                                    new XAttribute("Qualification", aAnnouncement.Attribute("Qualifikation").Value),
                                                                                    QualificationProvider.Instance.GetQualificationTitle(aAnnouncement.Attribute("Qualifikation")),
                                                                                    new XElement("Message", aAnnouncement.Value)));
        }

        #endregion

        #region Set comments.

        /// <summary>
        /// Each Kommentar becomes a Comment titled by the Titel of its first Bemerkung and holding
        /// every Bemerkung text; First throws on a Kommentar without Bemerkung.
        /// </summary>
        private void SetMedicalStudyComments(XElement theMedicalRecord, XElement theStudy)
        {
            foreach (XElement vCommentGroup in theStudy.Elements("Kommentar"))
            {
                theMedicalRecord.Element("Comments").Add(new XElement("Comment",
                                                                        new XAttribute("Title", vCommentGroup.Elements("Bemerkung").First().Attribute("Titel").Value),
                                                                        vCommentGroup.Elements("Bemerkung").Select(aBemerkung => new XElement("Statement", aBemerkung.Value))));
            }
            // Rebuilds the Comments children sorted by their Title attribute.
            theMedicalRecord.Element("Comments").ReplaceAll(theMedicalRecord.Element("Comments").Elements("Comment").OrderBy(aStatement => aStatement.Attribute("Title").Value).Select(aStatement => new XElement(aStatement)));
        }

        #endregion

        #endregion


        #region Get skeletons.

        /// <summary>
        /// Type is always Study when called from GetStudyBasicData, and SetGeneralDataTitles later
        /// passes it to GetStudyTitle. Class holds the document title until a transform overwrites
        /// it. The empty sections let every builder Add without null checks, and CleanSkeletons
        /// removes those still empty.
        /// </summary>
        private XElement GetSkeleton(string theType, string theTitle)
        {
            return new XElement("MedicalRecord",
                                    new XAttribute("Type", theType),
                                    new XAttribute("Class", theTitle),
                                    new XElement("SequenceSpecification"),
                                    new XElement("Announcements"),
                                    new XElement("Scene"),
                                    new XElement("Actors"),
                                    new XElement("Comments"),
                                    new XElement("History"));
        }

        /// <summary>
        /// Creates every section a patient builder writes to, in the order they appear in the
        /// output. Part Patient is the marker that the finishing steps filter on.
        /// </summary>
        private XElement GetPatientSkeleton()
        {
            return new XElement("Actor", 
                                new XAttribute("Part", "Patient"),
                                new XAttribute("Title", "Patient"),
                                new XElement("Specification"),
                                GetPatientKeyWordsSkeleton(),
                                new XElement("GarralioMan"),
                                new XElement("Person"),
                                new XElement("Acting",
                                                new XElement("Role")),
                                new XElement("Diagnostic",
                                                new XElement("Results",
                                                                new XElement("Consciousness"),
                                                                new XElement("Respiration"),
                                                                new XElement("Circulation")),
                                                new XElement("Findings",
                                                                new XElement("Diseases"),
                                                                new XElement("Injurys"),
                                                                new XElement("Reannouncement"))),
                                new XElement("Treatment",
                                                new XElement("Position"),
                                                new XElement("MedicalAid")),
                                new XElement("Supplements",
                                                new XElement("Remarks"),
                                                new XElement("Glossary"),
                                                new XElement("Abbreviations")),
                                new XElement("Material"),
                                new XElement("Coverage"));
        }
        
        /// <summary>
        /// Shared by GetPatientSkeleton and GetKeyWords, so both produce the same Keywords layout.
        /// </summary>
        private XElement GetPatientKeyWordsSkeleton()
        {
            return new XElement("Keywords",
                                    new XElement("Fields"),
                                    new XElement("Emergencys"),
                                    new XElement("BodyRegions"),
                                    new XElement("BodyParts"));
        }

        #endregion


        #region Clean Studys.

        /// <summary>
        /// Removes, in one pass, every descendant element that has neither content nor attributes.
        /// A parent whose children are all removed is not caught by that pass, so Supplements and
        /// Comments are checked again afterwards. For example, a Supplements holding only empty
        /// Remarks, Glossary and Abbreviations loses them first and is then removed by the second
        /// line.
        /// </summary>
        private void CleanSkeletons(XElement theMedicalRecord)
        {
            theMedicalRecord.DescendantNodes().OfType<XElement>().Where(aElement => aElement.IsEmpty && !aElement.HasAttributes).Remove();
            theMedicalRecord.Descendants("Supplements").Where(aElement => aElement.IsEmpty).Remove();
            theMedicalRecord.Descendants("Comments").Where(aElement => aElement.IsEmpty).Remove();
        }

        #endregion


        #region Finish study.

        #region Fill supplements.

        /// <summary>
        /// The order is required. Supplements are filled while their containers still exist,
        /// CleanSkeletons then prunes what stayed empty, and sorting, deduplication and reference
        /// lookup work on the pruned tree.
        /// </summary>
        private void FinishStudy(XElement theMedicalRecord)
        {
            FillSupplements(theMedicalRecord);
            CleanSkeletons(theMedicalRecord);
            SortPatientsInformation(theMedicalRecord);
            UnifyPatientsInformation(theMedicalRecord);
            SetReferences(theMedicalRecord);
        }

        /// <summary>
        /// For each Patient actor, fills remarks, glossary and abbreviations with provider content
        /// and expands supplement positions. Supplements and its three lists must still exist, so
        /// this runs before CleanSkeletons.
        /// </summary>
        private void FillSupplements(XElement theMedicalRecord)
        {
            foreach (XElement vPatient in theMedicalRecord.Element("Actors").Elements("Actor").Where(aActor => aActor.Attribute("Part").Value == "Patient"))
            {
                FillPatientRemarks(vPatient);
                FillPatientGlossary(vPatient);
                FillPatientAbbreviations(vPatient);
                SetSupplementPositions(vPatient);
            }
        }

        private void FillPatientRemarks(XElement thePatient)
        {
            FillPatientNotes(thePatient);
            FillPatientInfections(thePatient);
            FillPatientParasites(thePatient);
            FillPatientPosioning(thePatient);
            FillPatientFractures(thePatient);
        }

        /// <summary>
        /// Looks the fracture up by Title twice, adding its Id as an element followed by all of the
        /// provider element's child nodes.
        /// </summary>
        private void FillPatientFractures(XElement thePatient)
        {
            foreach (XElement vRemark in thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Where(aRemark => aRemark.Attribute("Type").Value == "Fracture"))
            {
                vRemark.Add(new XElement("Id", SupplementProvider.Instance.GetFracture(vRemark.Attribute("Title").Value).Attribute("Id").Value),
                            SupplementProvider.Instance.GetFracture(vRemark.Attribute("Title").Value).Nodes());
            }
        }

        /// <summary>
        /// The remark's Title is the lookup key, and the provider note's child nodes become the
        /// remark's content; the other remark types below are filled the same way.
        /// </summary>
        private void FillPatientNotes(XElement thePatient)
        {
            foreach (XElement vRemark in thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Where(aRemark => aRemark.Attribute("Type").Value == "Note"))
            {
                vRemark.Add(SupplementProvider.Instance.GetNote(vRemark.Attribute("Title").Value).Nodes());
            }
        }

        private void FillPatientInfections(XElement thePatient)
        {
            foreach (XElement vRemark in thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Where(aRemark => aRemark.Attribute("Type").Value == "Infection"))
            {
                vRemark.Add(SupplementProvider.Instance.GetInfection(vRemark.Attribute("Title").Value).Nodes());
            }
        }

        private void FillPatientParasites(XElement thePatient)
        {
            foreach (XElement vRemark in thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Where(aRemark => aRemark.Attribute("Type").Value == "Parasite"))
            {
                vRemark.Add(SupplementProvider.Instance.GetParasite(vRemark.Attribute("Title").Value).Nodes());
            }
        }

        private void FillPatientPosioning(XElement thePatient)
        {
            foreach (XElement vRemark in thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Where(aRemark => aRemark.Attribute("Type").Value == "Intoxication"))
            {
                vRemark.Add(SupplementProvider.Instance.GetIntoxication(vRemark.Attribute("Title").Value).Nodes());
            }
        }

        private void FillPatientGlossary(XElement thePatient)
        {
            foreach (XElement vEntry in thePatient.Element("Supplements").Element("Glossary").Elements("Entry"))
            {
                vEntry.Add(SupplementProvider.Instance.GetEntry(vEntry.Attribute("Title").Value).Nodes());
            }
        }

        private void FillPatientAbbreviations(XElement thePatient)
        {
            foreach (XElement vAbbreviation in thePatient.Element("Supplements").Element("Abbreviations").Elements("Abbreviation"))
            {
                vAbbreviation.Add(SupplementProvider.Instance.GetAbbreviation(vAbbreviation.Attribute("Title").Value).Nodes());
            }
        }

        #endregion
         #region Adjust patient.

        /// <summary>
        /// Applies the provider's adjustment expressions, then moves paired left and right
        /// statements together. GetStudyDataPageData passes the whole record while
        /// GetStudyScriptData passes only the patient actor, so both steps see different scopes on
        /// the two paths.
        /// </summary>
        private void AdjustPatient(XElement thePatient)
        {
            AdjustByAdjustmentExtensions(thePatient);
            BringTogehterLaterallyOrgans(thePatient);
        }

        private void AdjustByAdjustmentExtensions(XElement thePatient)
        {
            var vHandler = new ExpressionHandler(thePatient);
            foreach (XElement vExtensionData in MedicalRecordProvider.Instance.GetAdjustmentExpressions())
            {
                vHandler.ProcessExpression(new Expression(vExtensionData));
            }
        }

        /// <summary>
        /// For each Statement containing link that is not inside a Laterality element, looks for
        /// exactly one Statement whose text equals the same text with link replaced by recht. For
        /// example, Arm links pairs with Arm rechts. That element is moved directly after the left
        /// one; with zero or several matches nothing moves.
        /// </summary>
        private void BringTogehterLaterallyOrgans(XElement thePatient)
        {
            foreach (XElement vLeft in thePatient.Descendants("Statement").Where(aStatement => aStatement.Value.Contains("link")))
            {
                if (vLeft.Parent.Name != "Laterality")
                {
                    if (thePatient.Descendants("Statement").Where(aStatement => 
                                                                    aStatement.Value == vLeft.Value.Replace("link", "recht")).Count() == 1)
                    {
                        XElement vRight = thePatient.Descendants("Statement").Where(aStatement => 
                                                                                        aStatement.Value == vLeft.Value.Replace("link", "recht")).First();
                        // AddAfterSelf with an element that already has a parent inserts a copy,
                        // so the original has to be removed afterwards.
                        vLeft.AddAfterSelf(vRight);
                        vRight.Remove();
                    }
                }
            }
        }

        #endregion

        #region Set missing titles.

        /// <summary>
        /// Runs last, after SetStudySummary, because it labels the SequenceSummary sections created
        /// there.
        /// </summary>
        private void SetMissingTitles(XElement theMedicalRecord)
        {
            SetGeneralDataTitles(theMedicalRecord);
            SetActorDataTitles(theMedicalRecord);
        }

        /// <summary>
        /// Adds display titles as Title attributes. The study title comes from the provider, keyed
        /// by the record's Type attribute. Location and Qualification exist only on the script
        /// path, and StressFactors and the material groups only when they were created, hence the
        /// null checks. Emergencys and Locations are always created by SetSequenceCoverage.
        /// </summary>
        private void SetGeneralDataTitles(XElement theMedicalRecord)
        {
            theMedicalRecord.Element("SequenceSpecification").Element("Study").Add(new XAttribute("Title", MedicalRecordProvider.Instance.GetStudyTitle(theMedicalRecord.Attribute("Type")).Value));
            if (theMedicalRecord.Element("SequenceSpecification").Element("Location") != null) theMedicalRecord.Element("SequenceSpecification").Element("Location").Add(new XAttribute("Title", "Notfallort"));
            if (theMedicalRecord.Element("SequenceSpecification").Element("Qualification") != null) theMedicalRecord.Element("SequenceSpecification").Element("Qualification").Add(new XAttribute("Title", "Qualifikation"));
            theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Emergencys").Add(new XAttribute("Title", "Notfallarten"));
            theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("Locations").Add(new XAttribute("Title", "Notfallorte"));
            if (theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("StressFactors") != null) theMedicalRecord.Element("SequenceSummary").Element("SequenceCoverage").Element("StressFactors").Add(new XAttribute("Title", "Stressfaktoren"));
            if (theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial") != null)
            {
                if (theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("Equipment") != null) theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("Equipment").Add(new XAttribute("Title", "Ausrüstung"));
                if (theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("Requisite") != null) theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("Requisite").Add(new XAttribute("Title", "Requisiten"));
                if (theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("MakeUp") != null) theMedicalRecord.Element("SequenceSummary").Element("SequenceMaterial").Element("MakeUp").Add(new XAttribute("Title", "Notfalldarstellung"));
            }
        }

        private void SetActorDataTitles(XElement theMedicalRecord)
        {
            SetPatientDataTitles(theMedicalRecord);
            SetBystanderDataTitles(theMedicalRecord);
        }

        /// <summary>
        /// Labels every Patient actor's sections. Specification, Person and the optional groups are
        /// checked for null. Keywords lists, Role, the three result groups, Reannouncement and
        /// MedicalAid are labelled without checks, so they are expected to be present.
        /// </summary>
        private void SetPatientDataTitles(XElement theMedicalRecord)
        {
            foreach (XElement vActor in theMedicalRecord.Elements("Actors").Elements("Actor").Where(aActor => aActor.Attribute("Part").Value == "Patient"))
            {
                if (vActor.Element("Specification") != null)
                {
                    if (vActor.Element("Specification").Element("Laterality") != null) vActor.Element("Specification").Element("Laterality").Add(new XAttribute("Title", "Seitigkeit"));
                    if (vActor.Element("Specification").Element("StressFactors") != null) vActor.Element("Specification").Element("StressFactors").Add(new XAttribute("Title", "Stressfaktoren"));
                }
                vActor.Element("Keywords").Element("Fields").Add(new XAttribute("Title", "Fachgebiete"));
                vActor.Element("Keywords").Element("Emergencys").Add(new XAttribute("Title", "Notfallarten"));
                vActor.Element("Keywords").Element("BodyRegions").Add(new XAttribute("Title", "Körperregionen"));
                vActor.Element("Keywords").Element("BodyParts").Add(new XAttribute("Title", "Körperteile"));
                if (vActor.Element("Person") != null)
                {
                    if (vActor.Element("Person").Element("Age") != null) vActor.Element("Person").Element("Age").Add(new XAttribute("Title", "Alter"));
                    if (vActor.Element("Person").Element("Sex") != null) vActor.Element("Person").Element("Sex").Add(new XAttribute("Title", "Geschlecht"));
                }
                if (vActor.Element("Acting").Element("MakeUp") != null) vActor.Element("Acting").Element("MakeUp").Add(new XAttribute("Title", "Darstellung"));
                vActor.Element("Acting").Element("Role").Add(new XAttribute("Title", "Rolle"));
                vActor.Element("Diagnostic").Element("Results").Element("Consciousness").Add(new XAttribute("Title", "Bewusstsein"));
                vActor.Element("Diagnostic").Element("Results").Element("Respiration").Add(new XAttribute("Title", "Atmung"));
                vActor.Element("Diagnostic").Element("Results").Element("Circulation").Add(new XAttribute("Title", "Kreislauf"));
                vActor.Element("Diagnostic").Element("Findings").Element("Reannouncement").Add(new XAttribute("Title", "Verdachtsdiagnose"));
                if (vActor.Element("Diagnostic").Element("Findings").Element("Diseases") != null) vActor.Element("Diagnostic").Element("Findings").Element("Diseases").Add(new XAttribute("Title", "Erkrankungen"));
                if (vActor.Element("Diagnostic").Element("Findings").Element("Injurys") != null) vActor.Element("Diagnostic").Element("Findings").Element("Injurys").Add(new XAttribute("Title", "Verletzungen"));
                vActor.Element("Treatment").Element("MedicalAid").Add(new XAttribute("Title", "Hilfeleistungen"));
                if (vActor.Element("Material").Element("Equipment") != null) vActor.Element("Material").Element("Equipment").Add(new XAttribute("Title", "Ausrüstung"));
                if (vActor.Element("Material").Element("Requisite") != null) vActor.Element("Material").Element("Requisite").Add(new XAttribute("Title", "Requisiten"));
                if (vActor.Element("Material").Element("MakeUp") != null) vActor.Element("Material").Element("MakeUp").Add(new XAttribute("Title", "Notfalldarstellung"));
                if (vActor.Element("Coverage").Element("Emergencys") != null) vActor.Element("Coverage").Element("Emergencys").Add(new XAttribute("Title", "Notfallarten"));
                if (vActor.Element("Coverage").Element("StressFactors") != null) vActor.Element("Coverage").Element("StressFactors").Add(new XAttribute("Title", "Stressfaktoren"));
            }
        }

        /// <summary>
        /// Bystanders get titles only for Person data and Role; their Acting and Role are expected
        /// to exist.
        /// </summary>
        private void SetBystanderDataTitles(XElement theMedicalRecord)
        {
            foreach (XElement vActor in theMedicalRecord.Elements("Actors").Elements("Actor").Where(aActor => aActor.Attribute("Part").Value == "Bystander"))
            {
                if (vActor.Element("Person") != null)
                {
                    if (vActor.Element("Person").Element("Age") != null) vActor.Element("Person").Element("Age").Add(new XAttribute("Title", "Alter"));
                    if (vActor.Element("Person").Element("Sex") != null) vActor.Element("Person").Element("Sex").Add(new XAttribute("Title", "Geschlecht"));
                }
                vActor.Element("Acting").Element("Role").Add(new XAttribute("Title", "Rolle"));
            }
        }

        #endregion

        #region Sort patiens information.

         /// <summary>
         /// Sorts the findings, supplements and material of each Patient actor alphabetically.
         /// </summary>
         private void SortPatientsInformation(XElement theMedicalRecord)
         {
             foreach(XElement vPatient in from aActor in theMedicalRecord.Element("Actors").Elements("Actor")
                                                  where aActor.Attribute("Part").Value == "Patient"
                                                  select aActor)
             {
                 SortPatientFindingInformation(vPatient);
                 SortPatientSupplementInformation(vPatient);
                 SortPatientMaterialInformation(vPatient);
             }
         }

         /// <summary>
         /// Diseases and Injurys may have been removed by CleanSkeletons, hence the null checks.
         /// Lists of one are left as they are; longer ones are replaced by copies sorted by text.
         /// </summary>
         private void SortPatientFindingInformation(XElement thePatient)
         {
             if (thePatient.Element("Diagnostic").Element("Findings").Element("Diseases") != null)
                if(thePatient.Element("Diagnostic").Element("Findings").Element("Diseases").Elements("Statement").Count() > 1)
                 thePatient.Element("Diagnostic").Element("Findings").Element("Diseases").ReplaceAll(from aStatement in
                                                                                                    thePatient.Element("Diagnostic").Element("Findings").Element("Diseases").Elements("Statement")
                                                                                                     orderby aStatement.Value ascending
                                                                                                        select new XElement(aStatement));
             if (thePatient.Element("Diagnostic").Element("Findings").Element("Injurys") != null)
                if(thePatient.Element("Diagnostic").Element("Findings").Element("Injurys").Elements("Statement").Count() > 1)
                    thePatient.Element("Diagnostic").Element("Findings").Element("Injurys").ReplaceAll(from aStatement in
                                                                                                        thePatient.Element("Diagnostic").Element("Findings").Element("Injurys").Elements("Statement")
                                                                                                        orderby aStatement.Value ascending
                                                                                                        select new XElement(aStatement));
         }

         /// <summary>
         /// Supplement lists are sorted by their Title attribute rather than their text, and
         /// remarks of all types are sorted together.
         /// </summary>
         private void SortPatientSupplementInformation(XElement thePatient)
         {
             if(thePatient.Element("Supplements") != null)
             {
                if(thePatient.Element("Supplements").Element("Abbreviations") != null)
                    if(thePatient.Element("Supplements").Element("Abbreviations").Elements("Abbreviation").Count() > 1)
                        thePatient.Element("Supplements").Element("Abbreviations").ReplaceAll(from aStatement in
                                                                                            thePatient.Element("Supplements").Element("Abbreviations").Elements("Abbreviation")
                                                                                                orderby aStatement.Attribute("Title").Value ascending
                                                                                                select new XElement(aStatement));
                if(thePatient.Element("Supplements").Element("Glossary") != null)
                    if(thePatient.Element("Supplements").Element("Glossary").Elements("Entry").Count() > 1)
                        thePatient.Element("Supplements").Element("Glossary").ReplaceAll(from aStatement in
                                                                                            thePatient.Element("Supplements").Element("Glossary").Elements("Entry")
                                                                                                orderby aStatement.Attribute("Title").Value ascending
                                                                                                select new XElement(aStatement));
                 if(thePatient.Element("Supplements").Element("Remarks") != null)
                     if(thePatient.Element("Supplements").Element("Remarks").Elements("Remark").Count() > 1)
                         thePatient.Element("Supplements").Element("Remarks").ReplaceAll(from aStatement in
                                                                                            thePatient.Element("Supplements").Element("Remarks").Elements("Remark")
                                                                                                orderby aStatement.Attribute("Title").Value ascending
                                                                                                select new XElement(aStatement));
             }  
         }

         /// <summary>
         /// Only the three named groups are sorted by text. The Message - placeholder is a separate
         /// child and is left alone.
         /// </summary>
         private void SortPatientMaterialInformation(XElement thePatient)
         {
            if(thePatient.Element("Material").Element("Equipment") != null)
                if(thePatient.Element("Material").Element("Equipment").Elements("Statement").Count() > 1)
                    thePatient.Element("Material").Element("Equipment").ReplaceAll(from aStatement in
                                                                                        thePatient.Element("Material").Element("Equipment").Elements("Statement")
                                                                                            orderby aStatement.Value ascending
                                                                                            select new XElement(aStatement));
            if(thePatient.Element("Material").Element("Requisite") != null)
                if(thePatient.Element("Material").Element("Requisite").Elements("Statement").Count() > 1)
                     thePatient.Element("Material").Element("Requisite").ReplaceAll(from aStatement in
                                                                                        thePatient.Element("Material").Element("Requisite").Elements("Statement")
                                                                                            orderby aStatement.Value ascending
                                                                                            select new XElement(aStatement));
            if(thePatient.Element("Material").Element("MakeUp") != null)
                if(thePatient.Element("Material").Element("MakeUp").Elements("Statement").Count() > 1)
                    thePatient.Element("Material").Element("MakeUp").ReplaceAll(from aStatement in
                                                                                    thePatient.Element("Material").Element("MakeUp").Elements("Statement")
                                                                                        orderby aStatement.Value ascending
                                                                                        select new XElement(aStatement));
         }

        #endregion

        #region Unify patients informations.

         private void UnifyPatientsInformation(XElement theMedicalRecord)
         {
             foreach (XElement vPatient in from aActor in theMedicalRecord.Element("Actors").Elements("Actor")
                                                                where aActor.Attribute("Part").Value == "Patient"
                                                                select aActor)
             {
                 UnifyPatientMedicalAidInformation(vPatient);
             }
         }

         /// <summary>
         /// Rebuilds MedicalAid keeping only the first of each group of statements that
         /// ElementValueEqualityComparer treats as equal, in the original order, so later repeats
         /// drop out while the first keeps its place.
         /// </summary>
         private void UnifyPatientMedicalAidInformation(XElement thePatient)
         {
             thePatient.Element("Treatment").Element("MedicalAid").ReplaceAll(from aStatement in
                                                                        thePatient.Element("Treatment").Element("MedicalAid").Elements("Statement").Distinct(new ElementValueEqualityComparer())
                                                                         select new XElement(aStatement));
        }
        #endregion

         #region Set references.
         private void SetReferences(XElement theMedicalRecord)
        {
            SetMedicalAidReferences(theMedicalRecord);
        }

        /// <summary>
        /// For each MedicalAid statement of a patient that has no Reference, strips a leading
        /// gegebenenfalls and the following space. If the provider defines a procedure with that
        /// title, its procedure file is stored as Reference. For example, gegebenenfalls Wunde
        /// versorgen looks up Wunde versorgen while the statement text stays unchanged.
        /// </summary>
        private void SetMedicalAidReferences(XElement theMedicalRecord)
        {
            foreach (XElement vStatement in theMedicalRecord.Elements("Actors").Elements("Actor").Where(aActor => aActor.Attribute("Part").Value == "Patient").Elements("Treatment").Elements("MedicalAid").Elements("Statement"))
            {
                if (vStatement.Attribute("Reference") == null)
                {
                    string vStatementTitle = Regex.Replace(vStatement.Value, "^gegebenenfalls ", "");
                    if (ProcedureProvider.Instance.DefinedProcedureTitles.Where(aTitle => aTitle.Value == vStatementTitle).Any())
                        vStatement.Add(new XAttribute("Reference", ProcedureProvider.Instance.GetProcedureFile(vStatementTitle).Value));
                }
                // Every Reference, whether found just now or copied from a Referenz, is then
                // replaced with the provider's procedure document for it.
                if (vStatement.Attribute("Reference") != null)
                {
                    vStatement.Attribute("Reference").Value = ProcedureProvider.Instance.GetProcedureDocument(vStatement.Attribute("Reference").Value).Value;
                }
            }
        }

        #endregion

        #endregion


        #region Transform Study.

        #region ToCallSheet.

        #region Overwrite class.

        /// <summary>
        /// Replaces the document title that GetSkeleton stored in Class.
        /// </summary>
        private void OverwriteClassToCallSheet(XElement theData)
        {
            theData.Attribute("Class").Value = "Disposition";
        }

        #endregion
        #region Recreate diagnostic.

        private void RecreateDiagnosticToCallSheet(XElement theData)
        {
            RecreateDiagnosticResultsToCallSheet(theData);
            RecreateDiagnosticFindingsToCallSheet(theData);
        }

        /// <summary>
        /// The current Results is read and passed to DiagnosticResultsFactory.CreateAsFoundValues
        /// before ReplaceWith swaps the new element into its place.
        /// </summary>
        private void RecreateDiagnosticResultsToCallSheet(XElement theData)
        {
            var vDiagnosticResultsFactory = new DiagnosticResultsFactory();
            theData.Descendants("Diagnostic").First().Element("Results").ReplaceWith(vDiagnosticResultsFactory.CreateAsFoundValues(theData.Descendants("Diagnostic").First().Element("Results")));
        }

        /// <summary>
        /// Drops the suspected diagnoses from the call sheet. If Reannouncement is absent, Element
        /// returns null and Remove throws.
        /// </summary>
        private void RecreateDiagnosticFindingsToCallSheet(XElement theData)
        {
            theData.Descendants("Diagnostic").First().Element("Findings").Element("Reannouncement").Remove();
        }

        #endregion

        #region Remove material.

        /// <summary>
        /// Strips equipment from the first Material element, then removes a lone - placeholder, and
        /// finally removes Material itself if nothing is left. For example, Material holding only
        /// Equipment or only Message - disappears, while Material with a Requisite group keeps it.
        /// </summary>
        private void RecreateMaterialToCallSheet(XElement theData)
        {
            if (theData.Descendants("Material").First().Element("Equipment") != null) theData.Descendants("Material").First().Element("Equipment").Remove();
            if (theData.Descendants("Material").First().Descendants().Count() == 1 && theData.Descendants("Material").First().Descendants().ElementAt(0).Value == "-") theData.Descendants("Material").First().Descendants().ElementAt(0).Remove();
            if (theData.Descendants("Material").First().Descendants().Count() == 0) theData.Descendants("Material").First().Remove();
        }

        #endregion

        #endregion

        #region ToProcessing.

        #region Overwrite class.

        /// <summary>
        /// Replaces the document title in Class for the processing form.
        /// </summary>
        private void OverwriteClassToProcessing(XElement theData)
        {
            theData.Attribute("Class").Value = "Versorgungsplan";
        }

        #endregion

        #region Recreate diagnostic.

        /// <summary>
        /// Recreates Results and removes Reannouncement the same way the call sheet does.
        /// </summary>
        private void RecreateDiagnosticToProcessing(XElement theData)
        {
            RecreateDiagnosticResultsToProcessing(theData);
            RecreateDiagnosticFindingsToProcessing(theData);
        }

        private void RecreateDiagnosticResultsToProcessing(XElement theData)
        {
            var vDiagnosticResultsFactory = new DiagnosticResultsFactory();
            theData.Descendants("Diagnostic").First().Element("Results").ReplaceWith(vDiagnosticResultsFactory.CreateAsFoundValues(theData.Descendants("Diagnostic").First().Element("Results")));
        }

        private void RecreateDiagnosticFindingsToProcessing(XElement theData)
        {
            theData.Descendants("Diagnostic").First().Element("Findings").Element("Reannouncement").Remove();
        }

        #endregion


        #region Recreate medical aid.

        /// <summary>
        /// Splits the first MedicalAid into copies in a general and a special list, asking
        /// MedicalAssistanceProvider whether each statement text is a general treatment.
        /// </summary>
        private void RecreateTreatmentToProcessing(XElement theData)
        {
            XElement vOriginalMedicalAidList = theData.Descendants("Treatment").First().Element("MedicalAid");
            XElement vGeneralTreatment = new XElement("MedicalAid", new XAttribute("Title", "Hilfeleistungen - allgemein"));
            XElement vSpecialTreatment = new XElement("MedicalAid", new XAttribute("Title", "Hilfeleistungen - speziell"));
            var vMedicalAssistanceProvider = new MedicalAssistanceProvider();
            
            foreach (XElement vStatementElement in vOriginalMedicalAidList.Elements("Statement"))
            {
                if (vMedicalAssistanceProvider.IsGeneralTreatmentTitle(vStatementElement.Value))
                {
                    vGeneralTreatment.Add(new XElement(vStatementElement));
                }
                else
                {
                    vSpecialTreatment.Add(new XElement(vStatementElement));
                }
            }

            // Each AddAfterSelf inserts directly after the original, so the special list ends up
            // before the general one once the original is removed.
            vOriginalMedicalAidList.AddAfterSelf(vGeneralTreatment);
            vOriginalMedicalAidList.AddAfterSelf(vSpecialTreatment);
            vOriginalMedicalAidList.Remove();
        }

        #endregion

        #endregion

        #endregion


        #region Create location drawing.

        /// <summary>
        /// Hands the first Scene location to LocationFactory, which splits it and moves any
        /// news-cutting information. The record is changed in place and returned, and failures
        /// become GarbeLor.
        /// </summary>
        public XElement RecreateLocationData(XElement theMedicalRecord)
        {
            try
            {
                var vLocationFactory = new LocationFactory(theMedicalRecord.Element("Scene").Element("Location"));
                vLocationFactory.Split();
                if (vLocationFactory.ExistsNewsCuttingInformation()) vLocationFactory.MoveNewsCuttingInformation();
                return theMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor("Recreate location data failed.", vException);
            }
        }

        #endregion


        #region Create ABCDE actions donut.

        /// <summary>
        /// Adds an AbcdeActions element with a primary and a secondary donut to the first Acting in
        /// document order, which is the patient's when the patient is the first actor.
        /// </summary>
        public XElement AddAbcdeActionsDonutsData(XElement theMedicalRecord)
        {
            try
            {
                XElement vActing = theMedicalRecord.Descendants("Acting").First();
                vActing.Add(CreateAbcdeActionsDonuts(vActing));
                return theMedicalRecord;
            }
            catch (Exception vException)
            {
                throw new GarbeLor("Add ABCDE actions donuts data failed.", vException);
            }
        }

        private XElement CreateAbcdeActionsDonuts(XElement theActing)
        {
            XElement vAbcdeActionsDonuts = new XElement("AbcdeActions");
            vAbcdeActionsDonuts.Add(CreatePrimaryAbcdeActionsDonut(theActing));
            vAbcdeActionsDonuts.Add(CreateSecondaryAbcdeActionsDonut(theActing));
            return vAbcdeActionsDonuts;
        }

        /// <summary>
        /// The survey state found among the Acting statements is stored as SurveyState and also
        /// selects the pictogram drawing.
        /// </summary>
        private XElement CreatePrimaryAbcdeActionsDonut(XElement theActing)
        {
            string vSurveyState = ProcessingClipartsCreatorBasics.FindPrimarySurveyState(theActing, "Statement");
            XElement vDonut = new XElement("Donut", new XAttribute("SurveyType", "Primary"), new XAttribute("SurveyState", vSurveyState));
            vDonut.Add(new AbcdeActionsDonutPictogramXamlEngine().GetDrawing(vSurveyState));

            return vDonut;
        }

        /// <summary>
        /// Same as the primary donut, but using the secondary survey state.
        /// </summary>
        private XElement CreateSecondaryAbcdeActionsDonut(XElement theActing)
        {
            string vSurveyState = ProcessingClipartsCreatorBasics.FindSecondarySurveyState(theActing, "Statement");
            XElement vDonut = new XElement("Donut", new XAttribute("SurveyType", "Secondary"), new XAttribute("SurveyState", vSurveyState));
            vDonut.Add(new AbcdeActionsDonutPictogramXamlEngine().GetDrawing(vSurveyState));

            return vDonut;
        }

        #endregion


        #region Create mSTaRT status.

        /// <summary>
        /// Adds an Mstart element to the first Acting. Errors come out of CreateMstartStatus as
        /// MissingFieldException and are wrapped again in GarbeLor.
        /// </summary>
        public XElement AddMstartData(XElement theMedicalRecord)
        {
            try
            {
                XElement vActing = theMedicalRecord.Descendants("Acting").First();
                vActing.Add(CreateMstartStatus(vActing));
                return theMedicalRecord;
            }
            catch (Exception vException)
            {
                throw new GarbeLor("Add mSTaRT data failed.", vException);
            }
        }

        /// <summary>
        /// Status is the highest-ranked mSTaRT value among the Acting statements. For rot-I, the
        /// element's text is set to the text of the statement that carried it. Any failure,
        /// including the absence of any mSTaRT attribute, is rethrown as MissingFieldException.
        /// </summary>
        private XElement CreateMstartStatus(XElement theActing)
        {
            try
            {
                XElement vMstartElement = new XElement("Mstart");
                XElement vMStartStatusStatement = GetMstartStatusStatementWithHighestPriority(theActing);
                vMstartElement.Add(new XAttribute("Status", vMStartStatusStatement.Attribute("mSTaRT").Value));
                if (vMStartStatusStatement.Attribute("mSTaRT").Value == "rot-I") vMstartElement.Value = GetReasonOfRedMstartStatus(vMStartStatusStatement);
                return vMstartElement;
            }
            catch (Exception vException)
            {
                throw new MissingFieldException("Create mSTaRT status failed.", vException);
            }
        }

        /// <summary>
        /// Fills one slot per known mSTaRT value, in the rank order schwarz, rot-I, gelb-II,
        /// gruen-III, blau-IV, and returns the first filled slot. A later statement with the same
        /// value overwrites an earlier one, so for two rot-I statements and one gelb-II, the second
        /// rot-I is returned. Unrecognised values are ignored; with no slot filled, a
        /// MissingFieldException is thrown.
        /// </summary>
        private XElement GetMstartStatusStatementWithHighestPriority(XElement theActing)
        {
            XElement[] vResult = new XElement[5];
            foreach (XElement vStatement in (from aStatement in theActing.Descendants("Statement") where aStatement.Attribute("mSTaRT") != null select aStatement).ToList())
            {
                if (vStatement.Attribute("mSTaRT").Value == "schwarz") vResult[0] = vStatement;
                if (vStatement.Attribute("mSTaRT").Value == "rot-I") vResult[1] = vStatement;
                if (vStatement.Attribute("mSTaRT").Value == "gelb-II") vResult[2] = vStatement;
                if (vStatement.Attribute("mSTaRT").Value == "gruen-III") vResult[3] = vStatement;
                if (vStatement.Attribute("mSTaRT").Value == "blau-IV") vResult[4] = vStatement;
            }
            return (vResult[0] != null) ? vResult[0] :
                        ((vResult[1] != null) ? vResult[1] :
                            ((vResult[2] != null) ? vResult[2] :
                                ((vResult[3] != null) ? vResult[3] :
                                    ((vResult[4] != null) ? vResult[4] :
                                        throw new MissingFieldException("Attribute 'mSTaRT' inside 'Acting' missing.")))));
        }

        /// <summary>
        /// XElement.Value joins the text of all nested nodes, so the reason is the statement's
        /// whole text.
        /// </summary>
        private string GetReasonOfRedMstartStatus(XElement aMStartStatusStatement)
        {
            return aMStartStatusStatement.Value;
        }

        #endregion


        #region Get study data.

        #region Get study data page data.

        /// <summary>
        /// Builds the Datenblatt with no stress factor titles and no script choices, so all
        /// locations, announcements and qualification-specific statements remain. Laterality uses
        /// the provider default, the position uses the default qualification id, and AdjustPatient
        /// receives the whole record. Failures are wrapped in GarbeLor with the study title.
        /// </summary>
        public XElement GetStudyDataPageData(string theStudyTitle)
        {
            try
            {
                XElement vMedicalRecord = GetStudyBasicData(theStudyTitle, null, "Datenblatt");

                AdjustPatient(vMedicalRecord);
                // Laterality placeholders are resolved over the whole record after the adjustment
                // expressions have run, so placeholders those expressions introduce are replaced
                // too.
                SetLaterality(vMedicalRecord, MedicalRecordProvider.Instance.DefaultLaterality);
                SetGarralioMan(vMedicalRecord.Element("Actors").Element("Actor"));
                SetPosition(vMedicalRecord.Element("Actors").Element("Actor"), QualificationProvider.Instance.DefaultQualificationId);
                SetCoverage(vMedicalRecord.Element("Actors").Element("Actor"));
                FinishStudy(vMedicalRecord);
                SetStudySummary(vMedicalRecord);
                SetMissingTitles(vMedicalRecord);
                return vMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor(string.Format("Get study data page data for study title '{0}' failed.",
                                                                theStudyTitle),
                                              vException);
            }
        }

        #endregion

        #region Get study script data.

        /// <summary>
        /// Builds the Drehbuch. Only the multiple-emergency stress factors filtered from the
        /// request are passed on to load emergencies, while the full list goes into the
        /// specification. The record is then narrowed to the chosen location and qualification,
        /// stress factors are applied and the weather is finished. The patient is then adjusted,
        /// pruned for the qualification, and given laterality, figure, position and coverage before
        /// the common finishing steps.
        /// </summary>
        public XElement GetStudyScriptData(string theStudyTitle, string theLocationTitle, string theQualificationTitle, string theLateralityTitle, string[] theStressFactorsTitles)
        {
            try
            {
                XElement vMedicalRecord = GetStudyBasicData(theStudyTitle, StressFactorsProvider.Instance.FilterMultipleEmergencyStressFactorsFromStressFactorList(theStressFactorsTitles), "Drehbuch");
                SetStudyScriptSpecification(vMedicalRecord, theLocationTitle, theQualificationTitle, theLateralityTitle, theStressFactorsTitles);

                // AddLocation must come before AddQualification, because the Einsatzart rewrite
                // needs the RD announcement that AddQualification may remove.
                AddLocation(vMedicalRecord);
                AddQualification(vMedicalRecord);
                AddLaterality(vMedicalRecord);
                AddStressFactors(vMedicalRecord);
                SetWeather(vMedicalRecord.Element("Scene").Element("Weather"));
                AdjustPatient(vMedicalRecord.Element("Actors").Element("Actor"));
                // The qualification id is derived from the Statement title chosen or defaulted in
                // SetQualification(string); the same lookup is repeated for SetPosition below.
                SetQualification(vMedicalRecord.Element("Actors").Element("Actor"), QualificationProvider.Instance.GetQualificationId(vMedicalRecord.Element("SequenceSpecification").Element("Qualification").Element("Statement").Value));
                // Laterality comes from the Specification statement, which is rechts when the
                // caller passed null.
                SetLaterality(vMedicalRecord.Element("Actors").Element("Actor"), vMedicalRecord.Element("Actors").Element("Actor").Element("Specification").Element("Laterality").Element("Statement").Value);
                SetGarralioMan(vMedicalRecord.Element("Actors").Element("Actor"));
                SetPosition(vMedicalRecord.Element("Actors").Element("Actor"), QualificationProvider.Instance.GetQualificationId(vMedicalRecord.Element("SequenceSpecification").Element("Qualification").Element("Statement").Value));
                SetCoverage(vMedicalRecord.Element("Actors").Element("Actor"));
                FinishStudy(vMedicalRecord);
                SetStudySummary(vMedicalRecord);
                SetMissingTitles(vMedicalRecord);
                return vMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor(string.Format("Get study script data for study title '{0}' failed.",
                                                                theStudyTitle),
                                                vException);
            }
        }

        #endregion

        #endregion


        #region Transform study data.

        /// <summary>
        /// Turns a finished script record into a call sheet in place: Class becomes Disposition,
        /// Results is recreated, and Reannouncement and Equipment are removed. Failures are wrapped
        /// in GarbeLor.
        /// </summary>
        public XElement TransformStudyScriptDataToCallSheetData(XElement theMedicalRecord)
        {
            try
            {
                OverwriteClassToCallSheet(theMedicalRecord);
                RecreateDiagnosticToCallSheet(theMedicalRecord);
                RecreateMaterialToCallSheet(theMedicalRecord);
                return theMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor("Transform study script data to call sheet data failed.", vException);
            }
        }

        /// <summary>
        /// Turns a script record into processing form in place: Class becomes Versorgungsplan,
        /// Results is recreated, Reannouncement is removed, and MedicalAid is split into special
        /// and general lists.
        /// </summary>
        public XElement TransformStudyScriptDataToProcessingData(XElement theMedicalRecord)
        {
            try
            {
                OverwriteClassToProcessing(theMedicalRecord);
                RecreateDiagnosticToProcessing(theMedicalRecord);
                RecreateTreatmentToProcessing(theMedicalRecord);
                return theMedicalRecord;
            }
            catch(Exception vException)
            {
                throw new GarbeLor("Transform study script data to processing data failed.", vException);
            }
        }

        #endregion


        #region Get key words.

        /// <summary>
        /// Builds only the keyword section for a study from all its emergencies, using the
        /// provider's one-argument GetEmergencys rather than the local overload. %LR% is therefore
        /// resolved afterwards, with the default laterality, over the temporary Patient. The
        /// returned Keywords is still attached to that Patient.
        /// </summary>
        public XElement GetKeyWords(string theStudyTitle)
        {
            XElement vPatient = new XElement("Patient", GetPatientKeyWordsSkeleton());
            SetKeyWords(vPatient, MedicalRecordProvider.Instance.GetEmergencys(theStudyTitle));
            SetLaterality(vPatient, MedicalRecordProvider.Instance.DefaultLaterality);
            return vPatient.Element("Keywords");
        }

        #endregion

        #endregion


        #region Summary items.

        /// <summary>
        /// Pairs a material group name with a statement element; both are set in the constructor
        /// and exposed read-only.
        /// </summary>
        internal class SequenceMaterialSummaryItem
        {
            private string myMaterialGroup = null;
            private XElement myStatement = null;

            public SequenceMaterialSummaryItem(string theMaterialGroup, XElement theStatement)
            {
                myMaterialGroup = theMaterialGroup;
                myStatement = theStatement;
            }

            public string MaterialGroup
            {
                get { return myMaterialGroup; }
            }

            public XElement Statement
            {
                get { return myStatement; }
            }
        }

        /// <summary>
        /// The same pairing as SequenceMaterialSummaryItem, with an actor Part in place of a
        /// material group.
        /// </summary>
        internal class SequenceActorsSummaryItem
        {
            private string myPart = null;
            private XElement myStatement = null;

            public SequenceActorsSummaryItem(string thePart, XElement theStatement)
            {
                myPart = thePart;
                myStatement = theStatement;
            }

            public string Part
            {
                get { return myPart; }
            }

            public XElement Statement
            {
                get { return myStatement; }
            }
        }

        #endregion
    }
}
