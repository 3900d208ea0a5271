/*
 * Turns a document path into XAML text or a parsed XAML element. The path picks the loader: a
 * 'NonConformity=>' prefix goes to the non-conformity provider, a path containing
 * NewsCuttings\Text to the news cutting provider, and anything else to XhtmlDocumentProvider,
 * which also upgrades the XHTML. DocumentTransformer then produces the XAML string.
 */
using System;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    class XhtmlDocumentXamlEngine : XamlEngine
    {

        public static string GetDocumentXamlString(string theDocumentPath)
        {
            if (theDocumentPath.StartsWith("NonConformity=>")) return GetDocumentXamlString(XhtmlNonConformityDocumentProvider.GetDocument(theDocumentPath));
            if (theDocumentPath.Contains(@"NewsCuttings\Text")) return GetDocumentXamlString(NewsCuttingProvider.Instance.GetDocument(theDocumentPath));
            return GetDocumentXamlString(XhtmlDocumentProvider.GetDocument(theDocumentPath));
        }

        public static XElement GetDocumentXamlElement(string theDocumentPath)
        {
            return XElement.Parse(GetDocumentXamlString(theDocumentPath));
        }

        public static XElement GetDocumentXamlElement(XElement theDocument)
        {
            return XElement.Parse(DocumentTransformer.GetXhtmlDocumentXamlStringWriter(theDocument).ToString());
        }

        public static string GetDocumentXamlString(XElement theDocument)
        {
            return DocumentTransformer.GetXhtmlDocumentXamlStringWriter(theDocument).ToString();
        }
    }
}
