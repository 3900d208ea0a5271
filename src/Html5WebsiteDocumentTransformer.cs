using System.IO;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace TorneNex.SymeLix
{
    /*
     * This class encapsulates transformation of xml documents to xhtml-flavored html variants using and xslt document transformation.
     */
    public class Html5WebsiteDocumentTransformer
    {
       
        /*
         * Create html5 website topic file based on xml topic content.
         */
        public static string GetHtml5WebsiteTopicFile(XElement theTopicData, string theHtmlFilePath)
        {
            // The stylesheet is found under the application root, so this works from any working
            // directory.
            return DocumentTransformerFactory.TransformToFile(
                new StringReader(theTopicData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Xslt\Html5WebsiteTopic.xslt", 
                null, theHtmlFilePath); 
        }
        

        /*
         * Create html5 website topic string based on xml topic content.
         */
        public static string GetHtml5WebsiteTopicString(XElement theTopicData)
        {
            // The result is built in memory and no file is written.
            return DocumentTransformerFactory.TransformToWriter(
                new StringReader(theTopicData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Xslt\Html5WebsiteTopic.xslt",
                null, new StringWriter()).ToString(); 
        }
        

        /*
         * Create html5 website control panel documents file based on xml template content.
         */
        public static string GetHtml5WebsiteControlPanelDocumentsTextFile(XElement theTemplate, string theHtmlFilePath)
        {
            // Same pattern as the topic transform, with the control panel stylesheet applied to a
            // template.
            return DocumentTransformerFactory.TransformToFile(
                new StringReader(theTemplate.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Xslt\Html5WebsiteControlPanelDocument.xslt", 
                null, theHtmlFilePath);
        }                


        /*
        * Create html5 website content documents index file based on xml index content.
        */
        public static string GetHtml5WebsiteIndexFile(XElement theIndexData, string theHtmlFilePath)
        {
            // The index data goes through its own index stylesheet to the given file path.
            return DocumentTransformerFactory.TransformToFile(
                new StringReader(theIndexData.ToString()),
                PathProvider.Instance.ApplicationRootDirectoryPath + @"\Data\Xslt\Html5WebsiteIndex.xslt", 
                null, theHtmlFilePath);
        }
    }
}
