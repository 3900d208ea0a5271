/*
 * Applies one stress factor element to a medical record XML tree, which the handler edits in
 * place. A stress factor takes effect only when every XPath string in its Conditions is true or
 * selects at least one node in the record. Its Expression elements then go, in document order, to
 * an ExpressionHandler built on the same record. After that, three announcement titles rewrite the
 * message of the record's first Announcement. Each rewrite first appends the current message as a
 * Statement to the Comment titled like the stress factor and then replaces the message, so each
 * such pair of calls must stay in this order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using TorneNex.SymeLix;

namespace TorneNex.SymeLix
{
    public class StressFactorHandler
    {
        /// <summary>
        /// The ExpressionHandler receives the same record instance, so its changes and the
        /// hard-coded rewrites below act on one shared tree.
        /// </summary>
        public StressFactorHandler(XElement theMedicalRecord)
        {
            myMedicalRecord = theMedicalRecord;
            myExpressionHandler = new ExpressionHandler(myMedicalRecord);
        }

        /// <summary>
        /// Once conditions pass, the element needs a Title attribute and a Class child; without
        /// either, Value is read through null and a NullReferenceException is thrown.
        /// </summary>
        public void ProcessStressFactor(XElement theStressFactor)
        {
            if (IsStressFactorNotAbsurd(theStressFactor))
            {
                ProcessStressFactorExpressions(theStressFactor);
                ProcessStressFactorHardCodedExtensions(theStressFactor);
                if (theStressFactor.Element("Class").Value == "MultipleEmergency")
                    ProcessMultipleEmergencyStressFactor(theStressFactor);
            }
        }

        /// <summary>
        /// A missing or empty Conditions element counts as passing, and the loop stops at the first
        /// failing Condition, so later conditions are not evaluated.
        /// </summary>
        public bool IsStressFactorNotAbsurd(XElement theStressFactor)
        {
            if (theStressFactor.Element("Conditions") == null)
                return true;

            foreach (XElement aCondition in theStressFactor.Element("Conditions").Elements("Condition"))
            {
                if (!IsConditionNotAbsurd(aCondition))
                    return false;
            }

            return true;
        }

        private bool IsConditionNotAbsurd(XElement theCondition)
        {
            // XPathEvaluate yields a bool, a double, a string or a sequence of nodes. A bool is
            // returned as it is, and a node sequence passes when it holds at least one item; for
            // example "Patient/Age" passes when such an element exists. Numbers, strings and empty
            // node sets fail.
            var aValue = myMedicalRecord.XPathEvaluate(theCondition.Value);
            // A string is excluded from the node-set branch because it is itself an IEnumerable of
            // char, and casting its characters to XObject would throw.
            if (aValue is bool)
                return (bool)myMedicalRecord.XPathEvaluate(theCondition.Value);
            else if (aValue is IEnumerable && !(aValue is string) && ((IEnumerable)aValue).Cast<XObject>().Any())
                return true;

            return false;
        }

        private void ProcessStressFactorExpressions(XElement theStressFactor)
        {
            if (theStressFactor.Element("Expressions") == null)
                return;

            // Each Expression element is wrapped in a new Expression and handled one after another
            // in document order.
            foreach (XElement anExpression in theStressFactor.Element("Expressions").Elements("Expression"))
            {
                myExpressionHandler.ProcessExpression(new Expression(anExpression));
            }
        }

        private void ProcessStressFactorHardCodedExtensions(XElement theStressFactor)
        {
            // Titles are compared exactly and case-sensitively, and any other title adds nothing
            // here; a missing Title attribute throws NullReferenceException.
            switch (theStressFactor.Attribute("Title").Value)
            {
                case
                    "abgeschwächte Meldung": ProcessStressFactorAnnouncementTrivalizedExtensions();
                    break;
                case
                    "unklare Meldung": ProcessStressFactorAnnouncementUnclearExtensions();
                    break;
                case
                    "falsche Meldung": ProcessStressFactorAnnouncementWrongExtensions();
                    break;

            }
        }

        private void ProcessMultipleEmergencyStressFactor(XElement theStressFactor)
        {
            var anExpressionResult = myMedicalRecord;
        }

        private void ProcessStressFactorAnnouncementTrivalizedExtensions()
        {
            // The comment step must run first: it copies the still-unchanged message, which the
            // next call overwrites.
            ProcessStressFactorAnnouncementTrivalizedExtensionComment();
            ProcessStressFactorAnnouncementTrivalizedExtensionAnnouncement();
        }

        private void ProcessStressFactorAnnouncementTrivalizedExtensionComment()
        {
            // Single throws InvalidOperationException unless exactly one Comment anywhere in the
            // record has this Title, and every Comment visited needs a Title attribute.
            // Element("Announcement") reads only the first Announcement child.
            myMedicalRecord.Descendants("Comment").Where(aComment => aComment.Attribute("Title").Value == "abgeschwächte Meldung").Single().Add(
                new XElement("Statement", string.Format("Die richtige Meldung ist: {0}", myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value)));
        }

        private void ProcessStressFactorAnnouncementTrivalizedExtensionAnnouncement()
        {
            // Only the text of the first Announcement's Message is overwritten; the earlier text
            // survives solely in the Statement added by the comment step.
            myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value = GetTrivalizedAnnouncement();
        }

        private string GetTrivalizedAnnouncement()
        {
            // The Study Statement is tested against fixed keys in the order shown, and the first
            // hit wins. The three substring tests leave off the first letter, so both "Vergiftung"
            // and "vergiftung" match. Order matters: "Sturz mit Verletzung" hits "erletzung"
            // before the "Sturz" prefix and yields "verletzte Person; Krankentransport". If no
            // study key matches, the Statement of the first Fields descendant is checked for "C"
            // or "I", and First() throws when there is no Fields element.
            if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.Contains("ergiftung"))
                return GetTrivalizedAnnouncement("Vergiftung; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.Contains("erletzung"))
                return GetTrivalizedAnnouncement("verletzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.Contains("wunde"))
                return GetTrivalizedAnnouncement("verletzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Blutung"))
                return GetTrivalizedAnnouncement("verletzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Fraktur"))
                return GetTrivalizedAnnouncement("gestürzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Leblose Person"))
                return GetTrivalizedAnnouncement("hilflose Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Prellung"))
                return GetTrivalizedAnnouncement("gestürzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Sturz"))
                return GetTrivalizedAnnouncement("gestürzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Trauma"))
                return GetTrivalizedAnnouncement("gestürzte Person; Krankentransport");
            else if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Verstauchung"))
                return GetTrivalizedAnnouncement("gestürzte Person; Krankentransport");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("C"))
                return GetTrivalizedAnnouncement("Zustand nach Sturz; Krankentransport");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("I"))
                return GetTrivalizedAnnouncement("schlechter Allgemeinzustand; Krankentransport");

            // Reached when neither the study statement nor the field code matched; this key has no
            // "; Krankentransport" suffix.
            return GetTrivalizedAnnouncement("Klinikeinweisung");
        }

        /// <summary>
        /// Wraps the key in the dispatch sentence; for example, a study statement starting with
        /// "Sturz" returns "Sie erhalten den Einsatzauftrag: 'gestürzte Person;
        /// Krankentransport'.".
        /// </summary>
        private string GetTrivalizedAnnouncement(string theEmergencyKey)
        {
            return string.Format(string.Format("Sie erhalten den Einsatzauftrag: '{0}'.", theEmergencyKey));
        }

        private void ProcessStressFactorAnnouncementUnclearExtensions()
        {
            ProcessStressFactorAnnouncementUnclearExtensionComment();
            ProcessStressFactorAnnouncementUnclearExtensionAnnouncement();
        }

        private void ProcessStressFactorAnnouncementUnclearExtensionComment()
        {
            // Works like the trivialized comment, but Single expects exactly one Comment titled
            // "unklare Meldung".
            myMedicalRecord.Descendants("Comment").Where(aComment => aComment.Attribute("Title").Value == "unklare Meldung").Single().Add(
                new XElement("Statement", string.Format("Die richtige Meldung ist: {0}", myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value)));
        }

        private void ProcessStressFactorAnnouncementUnclearExtensionAnnouncement()
        {
            myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value = GetUnclearAnnouncement();
        }

        private string GetUnclearAnnouncement()
        {
            // A study statement starting with "Krankentransport" wins over any field code.
            // Otherwise the prefix of the first Fields Statement picks the category, tested in the
            // order shown. Both "HK" and "I" give "Internistischer Notfall", so a code "HK3"
            // yields "Sie erhalten den Einsatzauftrag: 'Internistischer Notfall'.", and codes with
            // none of these prefixes give "unklarer Notfall".
            if (myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value.StartsWith("Krankentransport"))
                return GetUnclearAnnouncement("Krankentransport");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("C"))
                return GetUnclearAnnouncement("Chirurgischer Notfall");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("GY"))
                return GetUnclearAnnouncement("Gynäkologischer Notfall");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("HK"))
                return GetUnclearAnnouncement("Internistischer Notfall");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("I"))
                return GetUnclearAnnouncement("Internistischer Notfall");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("N"))
                return GetUnclearAnnouncement("Neurologischer Notfall");
            else if (myMedicalRecord.Descendants("Fields").First().Element("Statement").Value.StartsWith("V"))
                return GetUnclearAnnouncement("Vergiftungs Notfall");

            return GetUnclearAnnouncement("unklarer Notfall");
        }

        private string GetUnclearAnnouncement(string theEmergencyKey)
        {
            return string.Format(string.Format("Sie erhalten den Einsatzauftrag: '{0}'.", theEmergencyKey));
        }

        private void ProcessStressFactorAnnouncementWrongExtensions()
        {
            // The same order rule holds: the comment copies the message before the random
            // replacement overwrites it.
            ProcessStressFactorAnnouncementWrongExtensionComment();
            ProcessStressFactorAnnouncementWrongExtensionAnnouncement();
        }

        private void ProcessStressFactorAnnouncementWrongExtensionComment()
        {
            // Single expects exactly one Comment titled "falsche Meldung".
            myMedicalRecord.Descendants("Comment").Where(aComment => aComment.Attribute("Title").Value == "falsche Meldung").Single().Add(
                 new XElement("Statement", string.Format("Die richtige Meldung ist: {0}", myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value)));
        }

        private void ProcessStressFactorAnnouncementWrongExtensionAnnouncement()
        {
            // Candidate titles come from MedicalRecordProvider's study titles. The loop keeps
            // drawing until a title differs from the current Study Statement, so the replacement
            // always comes from a different title.
            var aRandomTitles = MedicalRecordProvider.Instance.StudyTitles.Select(aTitle => aTitle.Value).ToArray();
            string aRandomTitle = null;
            while (true)
            {
                aRandomTitle = aRandomTitles[new Random().Next(aRandomTitles.Length)];
                if (aRandomTitle != myMedicalRecord.Element("SequenceSpecification").Element("Study").Element("Statement").Value)
                    break;
            }

            // The chosen study needs a Meldung element whose Lage children include exactly one
            // with Qualifikation "RD", or Single throws. That element's text becomes the new
            // message, and every Lage visited needs the Qualifikation attribute.
            myMedicalRecord.Element("Announcements").Element("Announcement").Element("Message").Value =
                MedicalRecordProvider.Instance.GetStudy(aRandomTitle).Element("Meldung").Elements("Lage").Where(aAnnouncement => aAnnouncement.Attribute("Qualifikation").Value == "RD").Select(aAnnouncement => aAnnouncement.Value).Single();
        }

        /// <summary>
        /// The record being edited is set once in the constructor and shared by every method here.
        /// </summary>
        private XElement myMedicalRecord = null;
        private ExpressionHandler myExpressionHandler = null;
    }
}
