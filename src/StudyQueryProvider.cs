/*
 * Serves regex searches over the pattern index written by StudyQueryCreator. The single instance
 * is created on first use of Instance, and its constructor loads the XML file into myData once.
 * GetFindings returns each matching study with the pattern texts that hit it, while GetTitles
 * returns only the distinct titles. Both wrap any failure, including an invalid regular
 * expression, with the pattern in the message.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
    internal class StudyQueryProvider
    {
        private static StudyQueryProvider myInstance;

        private XElement myData = null;

        private readonly string myDataFilePath = "Data\\Query\\StudyQueryData.xml";

        /// <summary>
        /// Initializes a new instance of the <see cref="StudyQueryProvider"/> class.
        /// </summary>
        private StudyQueryProvider()
        {
            LoadData();
        }

        /// <summary>
        /// Because construction loads the file, the first get throws if the file is missing or
        /// malformed, and myInstance stays null, so the next get tries again.
        /// </summary>
        public static StudyQueryProvider Instance
        {
            get
            {
                if (myInstance == null)
                    myInstance = new StudyQueryProvider();

                return myInstance;
            }
        }

        public XElement GetFindings(string thePattern)
        {
            XElement aResult;

            try
            {
                aResult = new XElement("StudyQueryFindings", new XElement("Studys"));

                // An invalid pattern throws here and reaches the caller wrapped in
                // GarbeLor.
                Regex aRegularExpression = new Regex(thePattern);

                IEnumerable<XElement> aOuterFindings = from aPattern in myData.Elements("Pattern")
                                                       where aRegularExpression.IsMatch(aPattern.Element("Text").Value)
                                                       select aPattern;

                foreach (XElement aOuterFinding in aOuterFindings)
                {
                    // Iterating as string uses XElement's explicit conversion, so each Study
                    // element yields its text.
                    foreach (string aStudyTitle in aOuterFinding.Element("Studys").Elements("Study"))
                    {
                        IEnumerable<XElement> aInnerFinding = from aStudy in aResult.Element("Studys").Elements("Study")
                                                              where aStudy.Element("Title").Value == aStudyTitle
                                                              select aStudy;

                        // A title is added at most once per result, which lets Single below
                        // succeed. Later matching patterns are appended as further Finding
                        // children.
                        if (aInnerFinding.Count() == 0)
                        {
                            aResult.Element("Studys").Add(new XElement("Study", 
                                                                        new XElement("Title", aStudyTitle), 
                                                                        new XElement("Findings",
                                                                            new XElement("Finding", aOuterFinding.Element("Text").Value))));
                        }
                        else
                        {
                            aInnerFinding.Single().Element("Findings").Add(new XElement ("Finding", aOuterFinding.Element("Text").Value));
                        }
                    }
                }

                // A Study's Value concatenates its Title and Finding texts, so sorting by it
                // orders mainly by title.
                aResult.Element("Studys").ReplaceAll(from Study in aResult.Element("Studys").Elements("Study").OrderBy(aStudy => aStudy.Value)
                                                       select Study);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get story book findings to pattern '{0}' failed.", thePattern), e);
            }

            return aResult;
        }

        public XElement GetTitles(string thePattern)
        {
            XElement aResult;

            try
            {
                // Study elements taken from myData already have a parent, so adding them to the
                // new root clones them and leaves myData untouched.
                aResult = new XElement("Studys", (from Pattern in myData.Elements("Pattern")
                                                  where (new Regex(thePattern)).IsMatch(Pattern.Element("Text").Value)
                                                  select Pattern).Elements("Studys").Elements("Study").Select(Study => Study).Distinct(new ElementValueEqualityComparer()).OrderBy(aStudy => aStudy.Value));
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Get story book titles to pattern '{0}' failed.", thePattern), e);
            }

            return aResult;
        }

        private void LoadData()
        {
            try
            {
                // The relative path resolves against the current working directory and is the same
                // file StudyQueryCreator writes by default.
                myData = XElement.Load(myDataFilePath);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load Study Query data file '{0}' failed.", myDataFilePath), e);
            }
        }
    }
}
