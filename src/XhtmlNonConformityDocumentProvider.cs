/*
 * Builds substitute documents for extended paths of the form 'NonConformity=><kind>=><path>'. Only
 * the kind 'FileOrDirectoryNotFound' is supported: a template page is loaded and the missing path
 * is written into its marked span.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class XhtmlNonConformityDocumentProvider
    {
        public static XElement GetDocument(string theExtendedDocumentPath)
        {
            try
            {
                string[] aNonConformityDocumentPathParameters = theExtendedDocumentPath.Split(new String[] { "=>" }, StringSplitOptions.None);
                // Splitting on '=>' must give exactly three parts, so a document path that itself
                // contains '=>' is rejected.
                if (aNonConformityDocumentPathParameters.Length != 3 || aNonConformityDocumentPathParameters[0] != "NonConformity") throw new FormatException("Wrong Extended Document File Path. Expected format 'NonConformity=><non-conformity>=><document file path>'.");
                if (aNonConformityDocumentPathParameters[1] == "FileOrDirectoryNotFound") return GetExtendedFileOrDirectoryNotFoundDocument(aNonConformityDocumentPathParameters[2]);
                throw new ArgumentOutOfRangeException("theExtendedDocumentPath",
                    string.Format("Extended document path non-conformity enumeration value '{0}' not in set {{ 'FileOrDirectoryNotFound' }}.", aNonConformityDocumentPathParameters[1]));
            }
            catch (Exception anException)
            {
                // Every failure, including the format and range errors above, reaches callers as
                // GarbeLor carrying the full extended path.
                throw new GarbeLor(string.Format("Load Non-Conformity XHTML Document data file by Extended Document File Path '{0}' failed.", theExtendedDocumentPath), anException);
            }
        }

        public static XElement GetExtendedFileOrDirectoryNotFoundDocument(string theMissingDocumentPath)
        {
            // The template path is resolved against the current working directory. The template
            // must contain exactly one span with id 'MissingDocumentPath', whose text is replaced
            // by the missing path; the template is not upgraded.
            XElement aNonConformingDocument = XhtmlDocumentProvider.LoadDocument((new FileInfo(@"Data\Documents\NonConformityHandling\FileOrDirectoryNotFound.xhtml")).FullName);
            (from aSpan in aNonConformingDocument.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "span")
                where aSpan.Attribute("id") != null && aSpan.Attribute("id").Value == "MissingDocumentPath"
                select aSpan).Single().Value = theMissingDocumentPath;
            return aNonConformingDocument;
        }
    }
}
