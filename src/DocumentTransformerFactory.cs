using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// Runs one XSLT stylesheet over an XML text. A relative stylesheet path is taken from the
  /// application root, so the transformers may name their stylesheets as "Data\Xslt\...".
  /// </summary>
  public static class DocumentTransformerFactory
  {
    public static StringWriter TransformToWriter(TextReader theXmlReader, string theXsltFilePath, XsltArgumentList theArguments, StringWriter theWriter)
    {
      using (XmlReader aXmlReader = XmlReader.Create(theXmlReader))
      {
        CreateTransform(theXsltFilePath).Transform(aXmlReader, theArguments, theWriter);
      }

      return theWriter;
    }

    /// <summary>
    /// Writes the transform result to the output file and returns the file's path.
    /// </summary>
    public static string TransformToFile(TextReader theXmlReader, string theXsltFilePath, XsltArgumentList theArguments, string theOutputFilePath)
    {
      using (XmlReader aXmlReader = XmlReader.Create(theXmlReader))
      using (StreamWriter aWriter = new StreamWriter(theOutputFilePath, false, new System.Text.UTF8Encoding(false)))
      {
        CreateTransform(theXsltFilePath).Transform(aXmlReader, theArguments, aWriter);
      }

      return theOutputFilePath;
    }

    private static XslCompiledTransform CreateTransform(string theXsltFilePath)
    {
      string aXsltFilePath = Path.IsPathRooted(theXsltFilePath) ? theXsltFilePath : Path.Combine(PathProvider.Instance.ApplicationRootDirectoryPath, theXsltFilePath);

      XslCompiledTransform aTransform = new XslCompiledTransform();
      aTransform.Load(aXsltFilePath, XsltSettings.Default, new XmlUrlResolver());

      return aTransform;
    }
  }
}
