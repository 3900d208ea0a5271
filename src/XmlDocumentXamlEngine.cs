/*
 * Renders XML for display by trying a syntax-colored route first and a plain monospace route
 * second. The colored route serializes the element without formatting and lets XmlDyer with the
 * WPF highlighting produce XAML markup. It then parses that markup back into a FlowDocument, and
 * any exception there silently switches to the plain route. The string variants serialize the
 * resulting FlowDocument with XamlWriter. The path variants first load the file with
 * XElement.Load, so load errors are wrapped too.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TorneNex.SymeLix
{
   /// <summary>
   /// Turns an XML file or element into a WPF FlowDocument or its XAML text, wrapping every failure
   /// in GarbeLor with the source named.
   /// </summary>
   internal class XmlDocumentXamlEngine : XamlEngine
   {


      public static string GetDocumentXamlString(string theDocumentPath)
      {
         try
         {
            return XamlWriter.Save(TransformDocument(theDocumentPath));
         }
         catch (Exception e)
         {
            throw new GarbeLor($"Transform document '{theDocumentPath}' from XML to XAML failed.", e);
         }
      }

      public static FlowDocument GetDocumentFlowDocument(string theDocumentPath)
      {
         try
         {
            return TransformDocument(theDocumentPath);
         }
         catch (Exception e)
         {
            throw new GarbeLor($"Transform document '{theDocumentPath}' from XML to FlowDocument failed.", e);
         }
      }

      public static string GetXElementXamlString(XElement theXElement)
      {
         try
         {
            return XamlWriter.Save(TransformXElement(theXElement));
         }
         catch (Exception e)
         {
            throw new GarbeLor($"Transform XElement to XAML failed.", e);
         }
      }

      public static FlowDocument GetXElementFlowDocument(XElement theXElement)
      {
         try
         {
            return TransformXElement(theXElement);
         }
         catch (Exception e)
         {
            throw new GarbeLor($"Transform XElement to FlowDocument failed.", e);
         }
      }


      private static FlowDocument TransformDocument(string theDocumentPath)
      {
         return TransformXElement(XElement.Load(theDocumentPath));
      }

      /// <summary>
      /// The bare catch swallows every failure of the colored route, including XAML parse errors
      /// and a parsed root that is not a FlowDocument; only failures of the plain route reach the
      /// public methods' GarbeLor wrapping.
      /// </summary>
      private static FlowDocument TransformXElement(XElement theXElement)
      {
         try
         {
            return TransformXElementColored(theXElement);
         }
         catch
         {
            return TransformXElementSimple(theXElement);
         }
      }     

      private static FlowDocument TransformXElementColored(XElement theXElement)
      {
         var _XmlDyer = new XmlDyer();
         _XmlDyer.Highlighting = new XmlWpfDocumentHighlighting();
         _XmlDyer.IndentString = "   ";
         // DisableFormatting keeps the source free of indentation text, since XmlDyer adds its own
         // three-space indentation; the cast throws if the parsed root is not a FlowDocument,
         // which triggers the fallback.
         return (FlowDocument)XamlReader.Parse(_XmlDyer.Dye(theXElement.ToString(SaveOptions.DisableFormatting)));     
      }

      private static FlowDocument TransformXElementSimple(XElement theXElement)
      {
         var _FlowDocument = new FlowDocument();
         // LengthConverter turns 50cm into device-independent units of 1/96 inch: 50 / 2.54 × 96 ≈
         // 1889.76, a wide page so that unwrapped lines fit.
         _FlowDocument.PageWidth = (double)new LengthConverter().ConvertFrom("50cm");
         _FlowDocument.FontFamily = new FontFamily("Courier New");
         _FlowDocument.FontSize = 12;
         _FlowDocument.Background = Brushes.White;
         var _Section = new Section();
         // Default ToString indents the XML, and each resulting line becomes its own zero-margin
         // paragraph holding a non-wrapping TextBlock, so the layout keeps the line breaks and
         // indentation of the text.
         foreach (string _Line in theXElement.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
         {
            var _Paragraph = new Paragraph();
            _Paragraph.Margin = new Thickness(0);
            _Paragraph.Padding = new Thickness(0);
            var _TextBlock = new TextBlock(new Span(new Run(_Line)));
            _TextBlock.TextWrapping = TextWrapping.NoWrap;
            _Paragraph.Inlines.Add(_TextBlock);
            _Section.Blocks.Add(_Paragraph);
         }
         _FlowDocument.Blocks.Add(_Section);
         return _FlowDocument;
      }
   }
}
