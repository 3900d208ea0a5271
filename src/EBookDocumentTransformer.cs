/*
 * Turns topic data into e-book chapter or topic XHTML files. Each method serializes the element to
 * text and passes it to DocumentTransformerFactory.TransformToFile with a fixed relative XSLT
 * path, null for the third parameter and the output path. The string that call returns is passed
 * back unchanged.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace TorneNex.SymeLix
  {
  public class EBookDocumentTransformer
    {
    public static string GetEBookChapterXhtmlFile(XElement theTopicData, string theXhtmlFilePath)
      {
      return DocumentTransformerFactory.TransformToFile(new StringReader(theTopicData.ToString()), @"Data\Xslt\EBookChapter-Xhtml.xslt", null, theXhtmlFilePath);
      }

    public static string GetEBookTopicXhtmlFile(XElement theTopicData, string theXhtmlFilePath)
      {
      return DocumentTransformerFactory.TransformToFile(new StringReader(theTopicData.ToString()), @"Data\Xslt\EBookTopic-Xhtml.xslt", null, theXhtmlFilePath);
      }
    }
  }
