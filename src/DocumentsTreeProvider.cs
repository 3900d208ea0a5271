using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// The documents tree: chapters, sections and topics as the Studio shows them. It is read from
    /// the documents tree data file; a topic item with a TopicGenerator is replaced by the topics
    /// its transformer generates (IndexGenerator).
    /// </summary>
    public static class DocumentsTreeProvider
    {
        #region Properties

        /// <summary>
        /// Documents/Chapter[@DisplayTitle]/Section[@DisplayTitle]/Topic[@DisplayTitle][@UniformDocumentIdentifier].
        /// Built once, on first access.
        /// </summary>
        public static XmlDocument ScreenTree
        {
            get
            {
                if (myScreenTree == null) myScreenTree = CreateScreenTree();
                return myScreenTree;
            }
        }

        /// <summary>
        /// The screen tree whose sections and topics carry their UniformArtefactIdentifier
        /// (TextIdentifierProvider); chapters carry none.
        /// </summary>
        public static XmlNode ArtefactUidManagerTree
        {
            get
            {
                if (myArtefactUidManagerTree == null) myArtefactUidManagerTree = CreateArtefactUidManagerTree();
                return myArtefactUidManagerTree;
            }
        }

        #endregion


        #region Methods

        private static XmlDocument CreateScreenTree()
        {
            try
            {
                XElement aDocuments = XElement.Load(myDataFilePath);

                foreach (XElement aItem in aDocuments.Descendants("Topic").ToList())
                {
                    TopicProducer aTopicProducer = new TopicProducer(aItem);
                    if (aTopicProducer.HasTopicDataGenerator) aItem.ReplaceWith(GetGeneratedTopics(aItem, aTopicProducer));
                }

                // Every topic starts unticked; the tree view's ticks mark the topics of a book (IsSelected).
                foreach (XElement aTopic in aDocuments.Descendants("Topic")) aTopic.SetAttributeValue("IsSelected", "False");

                XmlDocument aScreenTree = new XmlDocument();
                aScreenTree.LoadXml(aDocuments.ToString());
                return aScreenTree;
            }
            catch (Exception anException)
            {
                throw new GarbeLor(string.Format("Create documents tree from data file '{0}' failed.", myDataFilePath), anException);
            }
        }

        /// <summary>
        /// The generator's TopicDataGenerator children (Titles, Category, SectionName, Topic, Entry,
        /// Template) go to IndexGenerator unchanged; each generated Title becomes the DisplayTitle.
        /// </summary>
        private static XElement[] GetGeneratedTopics(XElement theItem, TopicProducer theTopicProducer)
        {
            XElement aIndexGenerator = new XElement("IndexGenerator",
                new XAttribute("Transformer", theTopicProducer.DataGeneratorTransformerName),
                new XAttribute("UniformDocumentIdentifierPrefix", theTopicProducer.UniformDocumentIdentifierPrefix),
                theItem.Element("TopicGenerator").Element("TopicDataGenerator").Elements().Where(aElement => aElement.Name != "Transformer"));

            return IndexGenerator.GetTopics(aIndexGenerator).Select(aTopic =>
                new XElement("Topic",
                    new XAttribute("DisplayTitle", aTopic.Attribute("Title").Value),
                    aTopic.Attributes().Where(aAttribute => aAttribute.Name != "Title"))).ToArray();
        }

        private static XmlNode CreateArtefactUidManagerTree()
        {
            try
            {
                XmlDocument aTree = (XmlDocument)ScreenTree.Clone();

                foreach (XmlElement aNode in aTree.SelectNodes("//Section|//Topic"))
                {
                    // Sections have no document; their key is "Section - <DisplayTitle>" as in TextIdentifiers.xml.
                    string aUniformDocumentIdentifier = aNode.HasAttribute("UniformDocumentIdentifier") ? aNode.GetAttribute("UniformDocumentIdentifier") : string.Format("{0} - {1}", aNode.Name, aNode.GetAttribute("DisplayTitle"));
                    aNode.SetAttribute("UniformArtefactIdentifier", TextIdentifierProvider.Instance.GetUniformArtefactIdentifier(aNode.Name, aUniformDocumentIdentifier));
                }

                return aTree;
            }
            catch (Exception anException)
            {
                throw new GarbeLor("Create artefact UID manager tree from documents tree failed.", anException);
            }
        }

        #endregion


        #region Fields

        private static XmlDocument myScreenTree = null;
        private static XmlNode myArtefactUidManagerTree = null;

        /// <summary>
        /// The path is relative to the working directory.
        /// </summary>
        private static readonly string myDataFilePath = @"Data\Documents\DocumentsTree.xml";

        #endregion
    }
}
