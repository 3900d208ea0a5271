/*
 * Answers a query in which '&' joins regular expressions that must all match. GetFindings first
 * runs the whole query as an alternation through StudyQueryProvider. It then drops studies whose
 * titles MedicalRecordProvider does not report as study titles. If there are several terms, it
 * keeps only studies that every term finds on its own. Last, it strips per-study findings unless
 * details are requested and prepends a QueryData summary.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TorneNex.SymeLix
{
    internal class StudyQueryFactory
    {
        public static XElement GetFindings(string theQueryPattern, bool theDetailsFlag)
        {
            // No and operation
            XElement aFindings = StudyQueryProvider.Instance.GetFindings(theQueryPattern.Replace('&', '|'));
            ValueFindings(aFindings);

            // And operation
            string[] aQueryPatterns = theQueryPattern.Split(new char[] { '&' });
            // For example, 'Fieber&Husten' is first searched as 'Fieber|Husten'. GetTitles is then
            // queried for 'Fieber' and for 'Husten', and only studies in both lists remain.
            if (aQueryPatterns.Length > 1)
                ProcessAndOperator(aFindings, aQueryPatterns);

            // Remove findings
            if (!theDetailsFlag && aFindings.Descendants("Findings").Any())
                aFindings.Element("Studys").Elements("Study").Elements("Findings").Remove();

            // Add query info
            aFindings.AddFirst(new XElement("QueryData",
                new XElement("Categorie", "Ausdruck"),
                new XElement("Group", "Regular Expression"),
                new XElement("Pattern", theQueryPattern),
                new XElement("NumberOfStudys", aFindings.Descendants("Title").Count()),
                theDetailsFlag ? new XElement("NumberOfFindings", aFindings.Descendants("Finding").Count()) : null));

            return aFindings;
        }

        private static void ValueFindings(XElement theFindings)
        {
            // Titles are copied into a list first because Study elements are removed from the same
            // tree inside the loop.
            IList<string> aTitles = (from Title in theFindings.Descendants("Title")
                                     select
                                        Title.Value).ToList();

            foreach (string aEntry in aTitles)
            {
                if (!MedicalRecordProvider.Instance.IsStudyTitle(aEntry))
                    theFindings.Descendants("Study").Where(aStudy => aStudy.Element("Title").Value == aEntry).Remove();
            }
        }

        private static void ProcessAndOperator(XElement theFindings, string[] theQueryPatterns)
        {
            IList<string>[] aStudyLists = GetStudyLists(theQueryPatterns);

            // One GetTitles query runs per term. The outer title list is materialised with ToList
            // because matching studies are removed inside the loop.
            foreach (string aStudyTitle in (from aTitle in theFindings.Element("Studys").Elements("Study").Elements("Title")
                                            select
                                                aTitle.Value).ToList())
            {
                if (!IsStudyOverall(aStudyLists, aStudyTitle))
                    theFindings.Element("Studys").Elements("Study").Where(aStudy => aStudy.Element("Title").Value == aStudyTitle).Remove();
            }
        }

        private static IList<string>[] GetStudyLists(string[] theQueryPatterns)
        {
            IList<string>[] aStudyLists = new IList<string>[theQueryPatterns.Length];
            for (int i = 0; i < theQueryPatterns.Length; i++)
            {
                aStudyLists[i] = (from aStudy in StudyQueryProvider.Instance.GetTitles(theQueryPatterns[i]).Elements("Study")
                                  select
                                    aStudy.Value).ToList();
            }

            return aStudyLists;
        }

        /// <summary>
        /// True only when the title is in every list; an empty array yields true.
        /// </summary>
        private static bool IsStudyOverall(IList<string>[] theStudyLists, string theStudyTitle)
        {
            foreach (IList<string> aStudyList in theStudyLists)
            {
                if (!aStudyList.Contains(theStudyTitle))
                    return false;
            }
            return true;
        }
    }
}
