/*
 * Builds an inverted index from text found in study data pages to the titles of the studies
 * containing it, then writes it as XML. Each AddStudy call merges into the shared myPatterns
 * dictionary. SaveQueryData then serialises the accumulated index to the default relative path or
 * to a given one. The written layout (Patterns/Pattern with Text and Studys/Study) and the default
 * path match what StudyQueryProvider loads and searches.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    internal class StudyQueryCreator
    {
        /// <summary>
        /// Each text node and each Code, Title, Prefix or Postfix attribute value becomes a pattern
        /// key. A title enters a key's list at most once, so if two studies both contain 'Fieber',
        /// that key maps to both titles in the order they were added.
        /// </summary>
        public void AddStudy(string theStudyTitle)
        {
            try
            {
                XElement aStudyDataPageData = myFactory.GetStudyDataPageData(theStudyTitle);

                string[] aPatterns =
                    (from aDescendant in aStudyDataPageData.DescendantNodes()
                     where aDescendant.NodeType == XmlNodeType.Text
                     select
                        aDescendant.ToString()).ToArray().Concat(
                     (from aAttribute in aStudyDataPageData.Descendants().Attributes()
                      where aAttribute.Name == "Code" || aAttribute.Name == "Title" || aAttribute.Name == "Prefix" || aAttribute.Name == "Postfix"
                      select
                        aAttribute.Value).ToArray()).ToArray();

                foreach (string aPattern in aPatterns)
                {
                    if (!myPatterns.ContainsKey(aPattern))
                    {
                        List<string> aStudyTitles = new List<string>();
                        aStudyTitles.Add(theStudyTitle);
                        myPatterns.Add(aPattern, aStudyTitles);
                    }
                    else
                    {
                        List<string> aStudyTitles = myPatterns[aPattern];
                        if (!aStudyTitles.Contains(theStudyTitle))
                        {
                            aStudyTitles.Add(theStudyTitle);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the factory, is rewrapped with the study title
                // in the message.
                throw new GarbeLor(string.Format("Add Story Book '{0}' to Study Query Data failed.", theStudyTitle), e);
            }
        }

        /// <summary>
        /// The default path is relative, so it resolves against the current working directory.
        /// </summary>
        public string SaveQueryData()
        {
            WriteQueryData(myQueryDataFilePath.FullName);

            return myQueryDataFilePath.FullName;
        }

        public string SaveQueryData(string theResultFilePath)
        {
            WriteQueryData(theResultFilePath);

            return theResultFilePath;
        }

        private void WriteQueryData(string theResultFilePath)
        {
            // The writer is created outside the try, so a failure opening the file propagates
            // unwrapped and the finally block is not reached.
            XmlTextWriter aXmlTextWriter = new XmlTextWriter(theResultFilePath, Encoding.UTF8);

            try
            {
                aXmlTextWriter.Formatting = Formatting.Indented;
                aXmlTextWriter.Indentation = 4;

                aXmlTextWriter.WriteStartDocument();
                aXmlTextWriter.WriteStartElement("Patterns");

                // myPatterns is a SortedDictionary, so Pattern elements come out sorted by key,
                // while study titles keep their insertion order.
                foreach (KeyValuePair<string, List<string>> aPatternItem in myPatterns)
                {
                    aXmlTextWriter.WriteStartElement("Pattern");

                    aXmlTextWriter.WriteStartElement("Text");
                    aXmlTextWriter.WriteValue(aPatternItem.Key);
                    aXmlTextWriter.WriteEndElement();

                    aXmlTextWriter.WriteStartElement("Studys");
                    foreach (string aStudyTitle in aPatternItem.Value)
                    {
                        aXmlTextWriter.WriteStartElement("Study");
                        aXmlTextWriter.WriteValue(aStudyTitle);
                        aXmlTextWriter.WriteEndElement();
                    }
                    aXmlTextWriter.WriteEndElement();

                    aXmlTextWriter.WriteEndElement();
                }

                aXmlTextWriter.WriteEndElement();
                aXmlTextWriter.WriteEndDocument();
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Write Study Query Data to file '{0}' to failed.", theResultFilePath), e);
            }
            finally
            {
                // Flush and Close run even after a write error, releasing the file before the
                // wrapped exception leaves.
                aXmlTextWriter.Flush();
                aXmlTextWriter.Close();
            }
        }

        private MedicalRecordFactory myFactory = new MedicalRecordFactory();

        private SortedDictionary<string, List<string>> myPatterns = new SortedDictionary<string, List<string>>();

        private FileInfo myQueryDataFilePath = new FileInfo("Data\\Query\\StudyQueryData.xml");
    }
}
