/*
 * Maps the four fixed qualification ids EH, SSD, San and RD to German display titles and to XHTML
 * document paths under the application root, and maps titles back to ids. The id and title pairs
 * are written out separately in QualificationIds, QualificationTitles and each lookup method.
 * Adding or renaming a qualification means editing every one of them the same way. Each lookup
 * compares exact, case-sensitive strings and reports an unknown id or title as a GarbeLor wrapping
 * an ArgumentOutOfRangeException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    class QualificationProvider
    {
        /// <summary>
        /// Built on first access with no locking; the class holds no other state, so a second
        /// instance created by a race behaves the same.
        /// </summary>
        private static QualificationProvider myInstance;

        private QualificationProvider() { }

        public static QualificationProvider Instance
        {
            get
            {
                if (myInstance == null)
                    myInstance = new QualificationProvider();

                return myInstance;
            }
        }

        public String[] QualificationIds
        {
            get
            {
                // Returns a new array on each call, so a caller that changes its elements does not
                // affect later calls.
                return new String[] { "EH", "SSD", "San", "RD" };
            }
        }

        public String DefaultQualificationId
        {
            get
            {
                // Must stay one of the ids in QualificationIds, or the title lookups throw for it.
                return "San";
            }
        }

        public IEnumerable<XAttribute> QualificationTitles
        {
            get
            {
                IList<XAttribute> theQualificationTitles = new List<XAttribute>();

                // The order added here, EH, SSD, San, RD, is the order QualificationListProvider
                // lists them in.
                theQualificationTitles.Add(GetQualificationTitle(new XAttribute("Id", "EH")));
                theQualificationTitles.Add(GetQualificationTitle(new XAttribute("Id", "SSD")));
                theQualificationTitles.Add(GetQualificationTitle(new XAttribute("Id", "San")));
                theQualificationTitles.Add(GetQualificationTitle(new XAttribute("Id", "RD")));

                return theQualificationTitles;
            }
        }

        /// <summary>
        /// An unknown id is thrown as ArgumentOutOfRangeException and is caught right here, so
        /// callers only ever see a GarbeLor; a null argument ends the same way.
        /// </summary>
        public XAttribute GetQualificationTitle(XAttribute theQualificationId)
        {
            try
            {
                if (theQualificationId.Value == "EH")
                    return new XAttribute("Title", "Erste Hilfe (EH)");
                if (theQualificationId.Value == "SSD")
                    return new XAttribute("Title", "Schulsanitätsdienst (SSD)");
                if (theQualificationId.Value == "San")
                    return new XAttribute("Title", "Sanitätsdienst (San)");
                if (theQualificationId.Value == "RD")
                    return new XAttribute("Title", "Rettungsdienst (RD)");

                throw new ArgumentOutOfRangeException();
            }
            catch (Exception theException)
            {
                // Concatenating the XAttribute uses its ToString, so the message shows the whole
                // attribute, for example Id="XX", not just the value.
                throw new GarbeLor("Get Qualification Title from ID '" + theQualificationId + "' failed." , theException);
            }
        }

        public String GetQualificationTitle(String theQualificationId)
        {
            try
            {
                if (theQualificationId == "EH")
                    return "Erste Hilfe (EH)";
                if (theQualificationId == "SSD")
                    return "Schulsanitätsdienst (SSD)";
                if (theQualificationId == "San")
                    return "Sanitätsdienst (San)";
                if (theQualificationId == "RD")
                    return "Rettungsdienst (RD)";

                // A null id also reaches this line, because it equals none of the strings, and the
                // message then shows empty quotes.
                throw new ArgumentOutOfRangeException();
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Get Qualification Title from ID '" + theQualificationId + "' failed.", theException);
            }
        }

        /// <summary>
        /// Inverse of GetQualificationTitle(String):
        /// GetQualificationId(GetQualificationTitle("SSD")) gives SSD, and the same round trip
        /// holds for each of the four ids.
        /// </summary>
        public String GetQualificationId(String theQualificationTitle)
        {
            try
            {
                if (theQualificationTitle == "Erste Hilfe (EH)")
                    return "EH";
                if (theQualificationTitle == "Schulsanitätsdienst (SSD)")
                    return "SSD";
                if (theQualificationTitle == "Sanitätsdienst (San)")
                    return "San";
                if (theQualificationTitle == "Rettungsdienst (RD)")
                    return "RD";

                throw new ArgumentOutOfRangeException();
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Get Qualification Id from Title '" + theQualificationTitle + "' failed.", theException);
            }
        }

        /// <summary>
        /// Keyed by title, not id, so an id must first go through GetQualificationTitle; the result
        /// is rooted at ApplicationRootDirectoryPath, unlike the relative path from
        /// ProcedureProvider.GetProcedureDocument.
        /// </summary>
        public String GetQualificationXhtmlFilePath(String theQualificationTitle)
        {
            try
            {
                if (theQualificationTitle == "Erste Hilfe (EH)")
                    return PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Documents\Qualifications\ErsteHilfe.xhtml";
                if (theQualificationTitle == "Schulsanitätsdienst (SSD)")
                    return PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Documents\Qualifications\Schulsanitaetsdienst.xhtml";
                if (theQualificationTitle == "Sanitätsdienst (San)")
                    return PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Documents\Qualifications\Sanitaetsdienst.xhtml";
                if (theQualificationTitle == "Rettungsdienst (RD)")
                    return PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Documents\Qualifications\Rettungsdienst.xhtml";

                throw new ArgumentOutOfRangeException();
            }
            catch (Exception theException)
            {
                throw new GarbeLor("Get Qualification XHTML File from Title '" + theQualificationTitle + "' failed.", theException);
            }
        }
    }
}
