/*
 * Converts an XML string into highlighted markup by parsing it into an XDocument and walking it
 * recursively. Every token goes through the IXmlHighlighting strategy, which supplies wrappers,
 * newlines, indentation prefixes and colored pieces. Dye drives one StringWriter from the document
 * wrapper top through the declaration and nodes to the wrapper end. DyeNode dispatches by node
 * type, and DyeElement recurses with the prefix grown by IndentString per nesting level. The
 * output format depends wholly on the highlighting set before Dye is called, which defaults to
 * XmlXmlHighlighting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace TorneNex.SymeLix
{
   public class XmlDyer
   {
      /// <summary>
      /// Appended once per nesting level to the prefix passed down the recursion; with three
      /// spaces, a grandchild element gets six.
      /// </summary>
      private string myIndentString = "    ";
      /// <summary>
      /// Stays null until set or until Dye first runs, which stores XmlXmlHighlighting here for
      /// that call and all later ones.
      /// </summary>
      private IXmlHighlighting myHighlighting = null;

      public XmlDyer()
      {
      }

      public string IndentString
      {
         get { return myIndentString; }
         set { myIndentString = value; }
      }

      public IXmlHighlighting Highlighting
      {
         get { return myHighlighting; }
         set { myHighlighting = value; }
      }

      public string Dye(string theXmlFragment)
      {
         try
         {
            // XDocument.Parse needs well-formed XML with one root, so a fragment with several
            // top-level elements throws; the catch below wraps the error in GarbeLor together with
            // the whole fragment text.
            XDocument _XDocument = XDocument.Parse(theXmlFragment);

            if (myHighlighting == null)
               myHighlighting = new XmlXmlHighlighting();

            using (StringWriter _StringWriter = new StringWriter())
            {
               _StringWriter.Write(myHighlighting.GetDocumentWrapperTop());

               // The declaration is written separately because it is not among XDocument.Nodes(),
               // so DyeNode never sees it.
               if (_XDocument.Declaration != null)
                  _StringWriter.Write(myHighlighting.GetColoredDeclaration(_XDocument.Declaration.ToString()));

               // The empty prefix leaves the root element unindented.
               DyeNode(_StringWriter, _XDocument, "");

               _StringWriter.Write(myHighlighting.GetDocumentWrapperEnd());
               return _StringWriter.ToString();
            }
         }
         catch (Exception e)
         {
            throw new GarbeLor($"Dye XML Fragment '{theXmlFragment}' failed.", e);
         }
      }

      /// <summary>
      /// Node types without a case, such as a document type declaration, produce no output.
      /// </summary>
      private void DyeNode(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         switch (theNode.NodeType)
         {
            case XmlNodeType.Document:
               DyeDocument(theWriter, theNode, thePrefix);
               break;
            case XmlNodeType.Element:
               DyeElement(theWriter, theNode, thePrefix);
               break;
            case XmlNodeType.Text:
               DyeText(theWriter, theNode, thePrefix);
               break;
            case XmlNodeType.CDATA:
               DyeCDataSection(theWriter, theNode, thePrefix);
               break;
            case XmlNodeType.Comment:
               DyeComment(theWriter, theNode, thePrefix);
               break;
            case XmlNodeType.ProcessingInstruction:
               DyeProcessingInstruction(theWriter, theNode, thePrefix);
               break;
            default:
               break;
         }
      }

      private void DyeDocument(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         foreach (XNode _XNode in ((XDocument)theNode).Nodes())
         {
            DyeNode(theWriter, _XNode, thePrefix);
         }
      }

      /// <summary>
      /// Each element opens on a new line at its prefix, and only local names are written, so
      /// namespace prefixes do not appear. Children get one more IndentString, and the closing tag
      /// goes on its own line unless the sole child is text. Traced with a three-space indent,
      /// &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt; becomes newline, &lt;a&gt;, newline, three spaces,
      /// &lt;b&gt;x&lt;/b&gt;, newline, &lt;/a&gt;.
      /// </summary>
      private void DyeElement(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         XElement _XElement = (XElement)theNode;
         theWriter.Write(myHighlighting.GetElementWrapperTop());
         theWriter.Write(myHighlighting.GetNewLine());
         theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
         theWriter.Write(myHighlighting.GetColoredDelimiter("<"));
         theWriter.Write(myHighlighting.GetColoredElementName(_XElement.Name.LocalName));

         if (_XElement.HasAttributes)
            DyeAttributes(theWriter, _XElement.Attributes());

         if (_XElement.Nodes().Any())
         {
            theWriter.Write(myHighlighting.GetColoredDelimiter(">"));

            foreach (XNode _XNode in _XElement.Nodes())
            {
               DyeNode(theWriter, _XNode, thePrefix + myIndentString);
            }

            if (_XElement.Nodes().Count() != 1 || (_XElement.Nodes().ElementAt(0).NodeType != XmlNodeType.Text))
            {
               theWriter.Write(myHighlighting.GetNewLine());
               theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
            }

            theWriter.Write(myHighlighting.GetColoredDelimiter("</"));
            theWriter.Write(myHighlighting.GetColoredElementName(_XElement.Name.LocalName));
            theWriter.Write(myHighlighting.GetColoredDelimiter(">"));
         }
         else
         {
            // An element with no child nodes is written self-closing as " />", after any
            // attributes.
            theWriter.Write(myHighlighting.GetColoredSpace(" "));
            theWriter.Write(myHighlighting.GetColoredDelimiter("/>"));
         }

         theWriter.Write(myHighlighting.GetElementWrapperEnd());
      }

      private void DyeAttributes(StringWriter theWriter, IEnumerable<XAttribute> theAttributes)
      {
         foreach (XAttribute _XAttribute in theAttributes)
         {
            DyeAttribute(theWriter, _XAttribute);
         }
      }

      private void DyeAttribute(StringWriter theWriter, XAttribute theAttribute)
      {
         theWriter.Write(myHighlighting.GetColoredSpace(" "));
         theWriter.Write(myHighlighting.GetColoredAttributeName(theAttribute.Name.LocalName));
         theWriter.Write(myHighlighting.GetColoredDelimiter("=\""));
         theWriter.Write(myHighlighting.GetColoredAttributeValue(theAttribute.Value));
         theWriter.Write(myHighlighting.GetColoredDelimiter("\""));
      }

      private void DyeText(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         // Text shares the line of its tags only when it is the parent's single node; in mixed
         // content it starts a new line at the prefix.
         if (theNode.Parent.Nodes().Count() != 1)
         {
            theWriter.Write(myHighlighting.GetNewLine());
            theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
         }

         theWriter.Write(myHighlighting.GetColoredElementText(((XText)theNode).Value));
      }

      private void DyeCDataSection(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         theWriter.Write(myHighlighting.GetNewLine());
         theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
         theWriter.Write(myHighlighting.GetColoredDelimiter("<![CDATA["));
         // ToString yields the section with its markers, which are stripped here so the delimiters
         // can be colored apart from the content.
         theWriter.Write(myHighlighting.GetColoredCDataSectionText(theNode.ToString().Replace("<![CDATA[", "").Replace("]]>", "")));
         theWriter.Write(myHighlighting.GetColoredDelimiter("]]>"));
      }

      private void DyeComment(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         theWriter.Write(myHighlighting.GetNewLine());
         theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
         // Comments and processing instructions are passed whole, markers included, and colored as
         // one token.
         theWriter.Write(myHighlighting.GetColoredComment(theNode.ToString()));
      }

      private void DyeProcessingInstruction(StringWriter theWriter, XNode theNode, string thePrefix)
      {
         theWriter.Write(myHighlighting.GetNewLine());
         theWriter.Write(myHighlighting.GetColoredPrefix(thePrefix));
         theWriter.Write(myHighlighting.GetColoredProcessingInstruction(theNode.ToString()));
      }
   }
}
