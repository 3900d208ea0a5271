using System.IO;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace TorneNex.SymeLix
{
    /*
     * This class encapsulates transformation of xml documents to xhtml-flavored html variants using and xslt document transformation.
     */
    public class Html4WebsiteDocumentTransformer
    {
        
        /*
         * Create html4 website topic file based on xml topic content.
         */
       public static string GetHtml4WebsiteTopicFile(XElement theTopicData, string theHtmlFilePath)
        {
            // The stylesheet path is relative to the current working directory, unlike the Html5
            // transformer which prefixes the application root.
            return DocumentTransformerFactory.TransformToFile(
                new StringReader(theTopicData.ToString()),
                @"Data\Xslt\Html4WebSiteTopic.xslt",
                null, theHtmlFilePath);
        }
    }
}
