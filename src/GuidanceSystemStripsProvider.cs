/*
 * Builds an XML tree of one chapter taken from DocumentsTreeProvider.ScreenTree, in three steps
 * that the constructor runs in a fixed order. LoadData picks the Chapter whose DisplayTitle
 * matches a fixed title. EnrichData then gives each Topic whose referenced file exists a
 * DocumentFilePath attribute, plus a copy of the data-pictogram attribute when that file's first
 * XHTML div has one. ReorganisateData finally rebuilds the chapter as Section, Topic and SubTopic
 * elements that carry only attributes. GuidanceSystemStripsData holds the result, and each step
 * wraps its failures in GarbeLor.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Data;

using System.Xml.Linq;

using System.IO;

using System.Windows.Controls;
using System.Windows.Markup;

using TorneNex.SymeLix;

#endregion

namespace TorneNex.SymeLix
{
    public class GuidanceSystemStripsProvider
    {
        #region Constructors

        public GuidanceSystemStripsProvider()
        {
            // The order matters: EnrichData walks the Topics that LoadData found, and
            // ReorganisateData keeps nothing but attributes, so it must run after EnrichData has
            // added them.
            LoadData();
            EnrichData();
            ReorganisateData();
        }

        #endregion


        #region Properties

        /// <summary>
        /// Until ReorganisateData replaces it, this refers to the chapter element inside the parsed
        /// screen tree.
        /// </summary>
        public XElement GuidanceSystemStripsData { get; private set; }

        #endregion


        #region Methods

        private void LoadData()
        {
            try
            {
                XmlDataProvider lXmlDataProvider = new XmlDataProvider()
                {
                    Document = DocumentsTreeProvider.ScreenTree,
                    XPath = "Documents"
                };

                // InnerXml is the whole document markup, so Elements looks only at the root's
                // direct Chapter children. Single throws when no chapter or more than one carries
                // the title, and a Chapter without DisplayTitle throws as well; both end in the
                // GarbeLor below.
                GuidanceSystemStripsData = XElement.Parse(lXmlDataProvider.Document.InnerXml).
                    Elements("Chapter").Where(aChapter => aChapter.Attribute("DisplayTitle").Value == "Praxisanleitungen").Single();
            }
            catch (Exception lException)
            {
                throw new GarbeLor("Load guidance system strips data file failed.", lException);
            }
        }

        private void EnrichData()
        {
            try
            {
                // Descendants reaches Topics at any depth, but ReorganisateData later keeps only
                // those directly under a Section.
                foreach (XElement lTopic in GuidanceSystemStripsData.Descendants("Topic"))
                {
                    // Maps the identifier to a file path by replacing the prefix with the
                    // application root and a backslash; 'XhtmlFilePath::Docs\a.xhtml' with root R
                    // gives 'R\Docs\a.xhtml'. A Topic whose file is missing gets neither new
                    // attribute.
                    string lFilePath = lTopic.Attribute("UniformDocumentIdentifier").Value.Replace("XhtmlFilePath::",String.Format("{0}\\", PathProvider.Instance.ApplicationRootDirectoryPath));
                    if (!File.Exists(lFilePath))
                        continue;

                    AddAttributeDocumentFilePath(lTopic);

                    XElement lProcedure = XElement.Load(lTopic.Attribute("DocumentFilePath").Value);
                    // A procedure file with no XHTML div, or whose first div lacks data-pictogram,
                    // keeps its DocumentFilePath but gets no pictogram attribute.
                    if(lProcedure.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").Count() == 0)
                    {
                        continue;
                    }

                    if (lProcedure.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").First().Attribute("data-pictogram") == null)
                    {
                        continue;
                    }

                    AddGuidanceSystemStripCode(lTopic, lProcedure);
                }
            }
            catch (Exception lException)
            {
                throw new GarbeLor("Enrich guidance system strips data file failed.", lException);
            }
        }

        private void AddGuidanceSystemStripCode(XElement theTopic, XElement theProcedure)
        {
            // Copying the XAttribute keeps its name, data-pictogram, and its value; XElement.Add
            // throws if the Topic already has an attribute of that name.
            theTopic.Add(new XAttribute(theProcedure.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "div").First().Attribute("data-pictogram")));
        }

        private void AddAttributeDocumentFilePath(XElement theTopic)
        {
            // Repeats the path mapping used in EnrichData, so both must change together.
            theTopic.Add(
              new XAttribute(
                  "DocumentFilePath",
                  theTopic.Attribute("UniformDocumentIdentifier").Value.Replace("XhtmlFilePath::", String.Format("{0}\\", PathProvider.Instance.ApplicationRootDirectoryPath))
                  )
                );
        }

        private void ReorganisateData()
        {
            try
            {
                // The new Chapter copies only attributes; any child content other than Sections
                // and their Topics is left behind.
                XElement lTopics = new XElement("Chapter", GuidanceSystemStripsData.Attributes());

                XElement lSection = null;
                XElement lTopic = null;
                XElement lSubTopic = null;

                foreach(XElement theSection in GuidanceSystemStripsData.Elements("Section"))
                {
                    lSection = new XElement("Section", theSection.Attributes());

                    foreach(XElement theTopic in theSection.Elements("Topic"))
                    {
                        // A DisplayTitle that starts with four spaces marks a sub-entry. It
                        // becomes a SubTopic under the most recent non-indented Topic, so source
                        // order decides the nesting.
                        if(!theTopic.Attribute("DisplayTitle").Value.StartsWith("    "))
                        {
                            lTopic = new XElement("Topic", theTopic.Attributes());      
                            lSection.Add(lTopic);
                        }
                        else
                        {
                            lSubTopic = new XElement("SubTopic", theTopic.Attributes());
                            lTopic.Add(lSubTopic);
                        }
                    }

                    lTopics.Add(lSection);
                }

                GuidanceSystemStripsData = lTopics;
            }
            catch (Exception lException)
            {
                throw new GarbeLor("Reorganize guidance system strips data file failed.", lException);
            }
        }

        #endregion
    }
}
