using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    /// <summary>
    /// Lists every XHTML file under the application root with its title (head/title) and its
    /// display title (the span of the h1 headline); a document conforms when both are the same.
    /// </summary>
    public class DocumentTitleConformityProvider
    {
        public XElement DocumentTitleConformityData
        {
            get
            {
                return GetDocumentTitleConformityData();
            }
        }

        private XElement GetDocumentTitleConformityData()
        {
            try
            {
                var aData = new XElement("DocumentTitleConformity");

                IList<string> aDocumentsPath = Directory.GetFiles(PathProvider.Instance.ApplicationRootDirectoryPath, "*.xhtml", SearchOption.AllDirectories).ToList();
                foreach (var aDocumentPath in aDocumentsPath)
                {
                    aData.Add(GetDocumentData(aDocumentPath));
                }

                return aData;
            }
            catch (Exception e)
            {
                throw new GarbeLor("Get document title conformity data failed.", e);
            }
        }

        private XElement GetDocumentData(string theDocumentFilePath)
        {
            try
            {
                var aXhtmlDocument = XElement.Load(theDocumentFilePath);
                string aTitle = XhtmlDocumentProvider.GetDocumentTitle(aXhtmlDocument);
                // Same rule as the open document references: no h1 gives an empty display title.
                string aDisplayTitle = aXhtmlDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Count() > 0 ? aXhtmlDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single().Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value : "";

                return new XElement("Document",
                        new XAttribute("IsConform", (aTitle == aDisplayTitle).ToString()),
                        new XElement("Title", aTitle),
                        new XElement("DisplayTitle", aDisplayTitle),
                        new XElement("FilePath", theDocumentFilePath));
            }
            catch (Exception e)
            {
                throw new GarbeLor("Get title conformity data of document " + theDocumentFilePath + " failed.", e);
            }
        }
    }
}
