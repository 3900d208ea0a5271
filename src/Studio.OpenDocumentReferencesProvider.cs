/*
 * Scans every .xhtml file under the application root, including subdirectories. Each file is
 * listed as a Document element with its heading text, its file path, and the links whose target
 * ends in "xx.xhtml". The property rescans the disk on every read. Any file that cannot be loaded
 * or read stops the whole scan with a GarbeLor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class OpenDocumentReferencesProvider
    {
        public XElement OpenDocumentReferencesData
        {
            get
            {
                return GetOpenDocumentReferencesData();
            }
        }

        private XElement GetOpenDocumentReferencesData()
        {
            try
            {
                var aData = new XElement("OpenDocumentReferences");

                // The search starts at the application root, so the scanned tree depends on
                // whether PathProvider resolves that root from hosting or from the working
                // directory.
                IList<string> aDocumentsPath = Directory.GetFiles(PathProvider.Instance.ApplicationRootDirectoryPath, "*.xhtml", SearchOption.AllDirectories).ToList();
                foreach (var aDocumentPath in aDocumentsPath)
                {
                    aData.Add(GetDocumentData(aDocumentPath));
                }

                return aData;
            }
            catch (Exception e)
            {
                // A GarbeLor raised for one file is wrapped again here, so the failing file path
                // is found in the inner exception.
                throw new GarbeLor("Get open document references data failed.", e);
            }
        }

        private XElement GetDocumentData(string theDocumentFilePath)
        {
            var aXhtmlDocumentData = new XElement("Document");
            FillDocumentData(aXhtmlDocumentData, theDocumentFilePath);
            SetDocumentDataStatus(aXhtmlDocumentData);
            return aXhtmlDocumentData;
        }

        private void FillDocumentData(XElement theDocumentData, string theDocumentFilePath)
        {
            try
            {
                var aXhtmlDocument = XElement.Load(theDocumentFilePath);
                // The title is empty when there is no h1. Single throws when there are several,
                // and the h1 must contain a span, otherwise reading Value fails and the file
                // counts as failed.
                theDocumentData.Add(
                        new XElement("DisplayTitle", aXhtmlDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Count() > 0 ? aXhtmlDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single().Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value : "")
                    );
                theDocumentData.Add(
                        new XElement("FilePath", theDocumentFilePath)
                    );
                // Adding null is ignored, so a document without matching links gets no
                // OpenReferences element at all.
                theDocumentData.Add(GetDocumentOpenReferences(aXhtmlDocument));
            }
            catch (Exception e)
            {
                throw new GarbeLor("Fill document data of document " + theDocumentFilePath + " failed.", e);
            }
        }

        private void SetDocumentDataStatus(XElement theDocumentData)
        {
        }

        private XElement GetDocumentOpenReferences(XElement theXhtmlDocument)
        {
            // Open References
            IList<XElement> aOpenReferences = theXhtmlDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "a")
                .Where(aReference => aReference.Attribute("href") != null &&
                            aReference.Attribute("href").Value.EndsWith("xx.xhtml")).ToList();
            if (aOpenReferences.Count == 0)
                return null;
            var aReferences = new XElement("OpenReferences");
            foreach (var aOpenReference in aOpenReferences)
            {
                // The text comes from the link's span child if it has one, or else from all of the
                // link's text. For example, <a href="introxx.xhtml"><span>Intro</span></a> yields
                // <Reference href="introxx.xhtml">Intro</Reference>.
                aReferences.Add(
                        new XElement("Reference",
                                new XAttribute("href", aOpenReference.Attribute("href").Value),
                                (aOpenReference.Element(XhtmlDocumentProvider.XhtmlNamespace + "span") ?? aOpenReference).Value)
                    );
            }

            return aReferences;
        }
    }
}
