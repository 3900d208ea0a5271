/*
 * Rewrites the links of a XAML document for a product: each element whose Tag names a linked
 * document is matched against the given items by its uniform document identifier. If the match is
 * selected, or is an external link, the Tag is replaced by the item's UniformArtefactIdentifier;
 * any other link loses its Tag and link styling. The document is edited in place, and failures are
 * logged through the protocol methods and turned into Controller.WorkerEventArguments.Cancel. In
 * debug mode the identifiers that matched no item are collected and saved to a text file in the
 * target directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class ProductDataLinkCreator : ProductDataCreator
    {
        #region Constructur

        public ProductDataLinkCreator(DataCreationController theController)
            :base(theController)
        {
        }

        #endregion Constructur

        #region Accessor Methods and Properties

        #endregion Accessor Methods and Properties

        #region Methods

        #region Create...

        /// <summary>
        /// Returns false whenever the shared Cancel flag is set, whether a step below set it or it
        /// was set before. Failures in the link work are caught and logged, not thrown.
        /// </summary>
        public bool Create(XElement theXamlDocument, System.Xml.XmlNodeList theItems, string theTargetDirectoryPath)
        {
            ProtocolTaskStart("Create Data Links");

            CreateTaskArtefacts(theXamlDocument, theItems, theTargetDirectoryPath);

            ProtocolTaskStop("Create Data Links");

            return Controller.WorkerEventArguments.Cancel == false;
        }
        #endregion Create...

        #region Create...

        private void CreateTaskArtefacts(XElement theXamlDocument, System.Xml.XmlNodeList theItems, string theTargetDirectoryPath)
        {
            try
            {
                ProtocolMajorAction($"- debug mode is {(Controller.IsDebug ? "on" : "off")}");
                CreateLinks(theXamlDocument, theItems);
                // Misses are collected only in debug mode (see GetLinkedItem), so the log file is
                // written only then.
                if(Controller.IsDebug)
                {
                    LogMissingReferences(theTargetDirectoryPath);
                }
            }
            catch (Exception exception)
            {
                // Catches what CreateLinks does not, such as a failure to write the log file;
                // Create then returns false.
                ProtocolNormalAction($"- create create data links failed ({exception.Message})");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
        #endregion Create...

        #region CreateLinks

        private void CreateLinks(XElement theXamlDocument, System.Xml.XmlNodeList theItems)
        {
            try
            {
                // Collects every element whose Tag IsTagUsedToLink accepts into a list before any
                // edit. The edits remove attributes, and this way they do not run while the query
                // is still walking the tree.
                IList<XElement> links = (
                    from aNode in theXamlDocument.DescendantNodes()
                    where aNode.NodeType == System.Xml.XmlNodeType.Element && (aNode as XElement).Attribute("Tag") != null && IsTagUsedToLink((aNode as XElement).Attribute("Tag"))
                    select aNode as XElement).ToList();
                ProtocolMajorAction($"- {links.Count()}'D links to edit found");
                for (int index = 0; index < links.Count; index++)
                {
                    // A cancelled worker ends the loop; links after that point keep their original
                    // Tag.
                    if (IsWorkerCancelled)
                    {
                        break;
                    }
                    // An element kind that EditLink cannot handle throws here. The catch below
                    // then skips all remaining links and sets Cancel.
                    EditLink(links[index], GetLinkedItem(theItems, links[index]));
                }
            }
            catch (Exception exception)
            {
                ProtocolNormalAction($"- create links failed ({exception.Message})");
                Controller.WorkerEventArguments.Cancel = true;
            }
        }
        /// <summary>
        /// Rejects tags that are not document links. Appendix names, location images, pictograms,
        /// presentation slides and quality management are rejected by value. Any Tag on a Path or
        /// InlineUIContainer element is rejected by the element's kind. Every other tag counts as a
        /// link.
        /// </summary>
        private bool IsTagUsedToLink(XAttribute theTag)
        {
            if (IsTagAppendix(theTag.Value))
            {
                return false;
            }
            else if (IsTagLocationImage(theTag.Value))
            {
                return false;
            }
            else if (IsTagPathType(theTag))
            {
                return false;
            }
            else if (IsTagPictograms(theTag.Value))
            {
                return false;
            }
            else if (IsTagPresentationSlide(theTag.Value))
            {
                return false;
            }
            else if (IsTagProviderClipart(theTag))
            {
                return false;
            }
            else if (IsTagQualityManagement(theTag.Value))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        private bool IsTagPathType(XAttribute theTag)
        {
            if (theTag.Parent.Name == XamlEngine.WpfNamespace + "Path")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive matches: "Abbildungen" would still count as a link.
        /// </summary>
        private bool IsTagAppendix(string theValue)
        {
            if (theValue == "Abbildung")
            {
                return true;
            }
            else if (theValue == "Abkürzung")
            {
                return true;
            }
            else if (theValue == "Anmerkung")
            {
                return true;
            }
            else if (theValue == "Begriff")
            {
                return true;
            }
            else if (theValue == "Referenzen")
            {
                return true;
            }
            else if (theValue == "Versionsgeschichte")
            {
                return true;
            }
            return false;
        }
        private bool IsTagPictograms(string theValue)
        {
            if (theValue == "Pictograms")
            {
                return true;
            }
            return false;
        }
        private bool IsTagPresentationSlide(string theValue)
        {
            if (theValue == "PresentationSlide")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// A prefix test, so any tag starting with LocationImage:: is excluded.
        /// </summary>
        private bool IsTagLocationImage(string theValue)
        {
            if (theValue.StartsWith("LocationImage::"))
            {
                return true;
            }
            return false;
        }
        private bool IsTagProviderClipart(XAttribute theTag)
        {
            if (theTag.Parent.Name == XamlEngine.WpfNamespace + "InlineUIContainer")
            {
                return true;
            }
            return false;
        }
        private bool IsTagQualityManagement(string theValue)
        {
            if (theValue == "QualityManagement")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Overwrites the file on each call and writes the identifiers sorted, one per line.
        /// Duplicates stay, because TraceMissingReference adds one entry per miss. The list is
        /// never cleared, so a later Create on the same instance writes earlier misses again.
        /// </summary>
        private void LogMissingReferences(string theTargetDirectoryPath)
        {
            String filePath = $"{theTargetDirectoryPath}\\MissingRefernces.txt";

            ProtocolMajorAction($"- save {myMissingReferences.Count.ToString()}'D missing references to log-file '{filePath}'");
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filePath))
            {
                foreach (string tag in from aMessage in myMissingReferences orderby aMessage select aMessage)
                {
                    writer.WriteLine(tag);
                }
            }
        }
        /// <summary>
        /// A link stays only when its target item exists and is selected, or is an external link.
        /// An unresolved or unselected target loses its link.
        /// </summary>
        private void EditLink(XElement theLink, System.Xml.XmlElement theLinkedItem)
        {
            if (theLinkedItem == null)
            {
                EliminateLink(theLink);
            }
            else if (IsLinkedItemSelected(theLinkedItem) || theLinkedItem.Name == "ExternalLink")
            {
                ReplaceLinkByUniformArtefactIdentifier(theLink, theLinkedItem);
            }
            else
            {
                EliminateLink(theLink);
            }
        }
        /// <summary>
        /// Only Paragraph and Span links can be rewritten; any other element kind throws. An
        /// identifier without a dot gets ".html" appended: "Topic42" becomes "Topic42.html", while
        /// "Guide.pdf" stays unchanged.
        /// </summary>
        private void ReplaceLinkByUniformArtefactIdentifier(XElement theLink, System.Xml.XmlElement theLinkedItem)
        {
            ProtocolNormalAction($"- replace link '{theLink.Attribute("Tag").Value}' by uniform topic identifier '{theLinkedItem.GetAttribute("UniformArtefactIdentifier")}'");

            if (theLink.Name == XamlEngine.WpfNamespace + "Paragraph")
            {
                theLink.Attribute("Tag").Value = theLinkedItem.GetAttribute("UniformArtefactIdentifier");
                if (!theLink.Attribute("Tag").Value.Contains("."))
                    theLink.Attribute("Tag").Value = theLink.Attribute("Tag").Value + ".html";                    
            }
            else if (theLink.Name == XamlEngine.WpfNamespace + "Span")
            {
                theLink.Attribute("Tag").Value = theLinkedItem.GetAttribute("UniformArtefactIdentifier");
                if (!theLink.Attribute("Tag").Value.Contains("."))
                    theLink.Attribute("Tag").Value = theLink.Attribute("Tag").Value + ".html";
            }
            else
            {
                throw new Exception($"linked '{theLink.Name}' not supported");
            }
        }
        /// <summary>
        /// Paragraph, Span and Image links can be removed; any other element kind throws.
        /// </summary>
        private void EliminateLink(XElement theLink)
        {
            ProtocolNormalAction($"- eliminate link to not selected item '{theLink.Attribute("Tag").Value}'");

            if (theLink.Name == XamlEngine.WpfNamespace + "Paragraph")
            {
                EliminateLinkFromParagraph(theLink);
            }
            else if (theLink.Name == XamlEngine.WpfNamespace + "Span")
            {
                EliminateLinkFromSpan(theLink);
            }
            else if (theLink.Name == XamlEngine.WpfNamespace + "Image")
            {
                EliminateLinkFromImage(theLink);
            }
            else
            {
                throw new Exception($"linked '{theLink.Name}' not supported");
            }
        }
        private void EliminateLinkFromParagraph(XElement theLink)
        {
            theLink.Attribute("Tag").Remove();
            // Removes every "Link" from the style name, so "LinkParagraph" becomes "Paragraph".
            // The paragraph must carry a Style attribute.
            theLink.Attribute("Style").Value = theLink.Attribute("Style").Value.Replace("Link", "");
        }
        private void EliminateLinkFromSpan(XElement theLink)
        {
            // The unlinked span keeps no style of its own, and both Tag and Style must be present.
            theLink.Attribute("Tag").Remove();
            theLink.Attribute("Style").Remove();
        }
        private void EliminateLinkFromImage(XElement theLink)
        {
            theLink.Attribute("Tag").Remove();
        }
        private bool IsLinkedItemSelected(System.Xml.XmlElement theLinkedItem)
        {
            // A case-sensitive compare with "True", so "true" or a missing attribute counts as not
            // selected.
            return theLinkedItem.GetAttribute("IsSelected") == true.ToString();
        }
        /// <summary>
        /// Resolves a link to an item. No identifier gives null. An /ExternalLink/ identifier gives
        /// a new ExternalLink element, created from a fresh document but not appended to it. Any
        /// other identifier gives the first item whose UniformDocumentIdentifier equals it, or
        /// null.
        /// </summary>
        private System.Xml.XmlElement GetLinkedItem(System.Xml.XmlNodeList theItems, XElement theLink)
        {
            string theIdentifier = GetUniformDocumentIdentifier(theLink);
            if (theIdentifier == null)
            {
                return null;
            }
            else if (theIdentifier.StartsWith("/ExternalLink/"))
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                System.Xml.XmlElement item = document.CreateElement("ExternalLink");
                // "/ExternalLink/manual.pdf" yields UniformArtefactIdentifier "manual.pdf", which
                // ReplaceLinkByUniformArtefactIdentifier then writes into the Tag.
                item.SetAttribute("UniformArtefactIdentifier", theIdentifier.Substring("/ExternalLink/".Length));
                return item;
            }
            else
            {
                // A linear search over all items, repeated for each link.
                foreach (System.Xml.XmlElement item in theItems)
                {
                    if (item.GetAttribute("UniformDocumentIdentifier") == theIdentifier)
                    {
                        return item;
                    }
                }
                if (Controller.IsDebug)
                    TraceMissingReference(theIdentifier);

                return null;
            }
        }
        private void TraceMissingReference(string theIdentifier)
        {
            ProtocolNormalAction($"- no document item found linkable by uniform topic identifier '{theIdentifier}'");
            myMissingReferences.Add(theIdentifier);
        }
        /// <summary>
        /// Maps a Tag to the identifier the items carry, testing the prefixes in the order below.
        /// Supplement and location image tags give null, so their links are removed. An unknown
        /// prefix throws; that failure, like any other, is logged with the element's text and
        /// returned as null.
        /// </summary>
        private string GetUniformDocumentIdentifier(XElement theLink)
        {
            try
            {
                string tag = theLink.Attribute("Tag").Value;

                if (tag.StartsWith("Information.List.Supplement"))
                {
                    return null;
                }
                else if (tag.StartsWith("LocationImage::"))
                {
                    return null;
                }
                else if (tag.StartsWith("/ExternalLink/"))
                {
                    return GetExternalLinkIdentifier(tag);
                }
                else if (tag.StartsWith("Information.List.Bibliography::"))
                {
                    return GetBibliographyIdentifier(tag);
                }
                else if (tag.StartsWith("Location::"))
                {
                    return GetLocationIdentifier(tag);
                }
                else if (tag.StartsWith("SanTrainingPage::"))
                {
                    return GetSanTrainingPageIdentifier(tag);
                }
                else if (tag.StartsWith("StressFactor::"))
                {
                    return GetStressFactorIdentifier(tag);
                }
                else if (tag.StartsWith("StudyDataPage::"))
                {
                    return GetStudyDataPageIdentifier(tag);
                }
                else if (tag.StartsWith("StudyScriptByTitleChain::"))
                {
                    return GetStudyScriptByTitleChainIdentifier(tag);
                }
                else if (tag.StartsWith("XhtmlFilePath::"))
                {
                    return GetXhtmlFileIdentifier(tag);
                }
                else if (tag.StartsWith("XmlXsltPair::"))
                {
                    return GetXmlXsltPairIdentifier(tag);
                }
                throw new Exception($"document link type '{tag}' not supported");
            }
            catch (Exception exception)
            {
                ProtocolNormalAction($"- get uniform identifier of document '{theLink.Value}' failed ({exception.Message})");
                return null;
            }
        }
        /// <summary>
        /// Like the other pass-through getters below, this returns the tag itself as the identifier
        /// the items are searched by.
        /// </summary>
        private string GetExternalLinkIdentifier(string theTag)
        {
            return theTag;
        }
        private string GetBibliographyIdentifier(string theTag)
        {
            return theTag;
        }
        /// <summary>
        /// A file under Data\SanTraining is named by its topic:
        /// "XhtmlFilePath::Data\SanTraining\a.xhtml" asks SanTrainingProvider for the topic of
        /// "a.xhtml" and returns "SanTrainingPage::" plus that identifier. Any other path keeps the
        /// whole tag.
        /// </summary>
        private string GetXhtmlFileIdentifier(string theTag)
        {
            if (theTag.StartsWith("XhtmlFilePath::Data\\SanTraining"))
                return $"SanTrainingPage::{SanTrainingProvider.Instance.GetTopicIdentifier(new System.IO.FileInfo(theTag.Replace("XhtmlFilePath::", "")).Name)}";

            return theTag;
        }
        private string GetLocationIdentifier(string theTag)
        {
            return theTag;
        }
        private string GetStressFactorIdentifier(string theTag)
        {
            return theTag;
        }
        private string GetStudyDataPageIdentifier(string theTag)
        {
            return theTag;
        }
        private string GetSanTrainingPageIdentifier(string theTag)
        {
            return theTag;
        }
        /// <summary>
        /// Resolves a title chain to a study data page by its first segment:
        /// "StudyScriptByTitleChain::Alpha.Beta" gives "StudyDataPage::Alpha".
        /// </summary>
        private string GetStudyScriptByTitleChainIdentifier(string theTag)
        {
            string[] path = theTag.Replace("StudyScriptByTitleChain::", "").Split('.');
            return $"StudyDataPage::{path[0]}";
        }
        /// <summary>
        /// Takes the third '|'-separated part: "XmlXsltPair::a.xml|b.xslt|Id7" gives "Id7". With
        /// fewer than three parts the index throws, and GetUniformDocumentIdentifier turns that
        /// into null.
        /// </summary>
        private string GetXmlXsltPairIdentifier(string theTag)
        {
            string[] path = theTag.Replace("XmlXsltPair::", "").Split('|');
            return path[2];
        }

        #endregion CreateLinks

        #endregion Methods

        #region Members

        /// <summary>
        /// Identifiers that matched no item, filled only in debug mode and read by
        /// LogMissingReferences.
        /// </summary>
        IList<string> myMissingReferences = new List<string>();

        #endregion Members
    }
}
