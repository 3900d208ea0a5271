/*
 * Wraps a WPF FlowDocument that is either taken as given or parsed from XAML, with an optional
 * search pattern highlighted in Span text before parsing. After parsing, a recursive walk over all
 * blocks does three things: it takes the title from the first paragraph styled as a heading, it
 * attaches hover and click handlers to tagged Paragraphs and Spans, and it builds location images.
 * Clicking a tagged element raises DocumentLinkClicked with that element's Tag string. The
 * FlowDocument constructor skips the walk, so it sets no title, handlers or images.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

using TorneNex.SymeLix;

namespace TorneNex.SymeLix
{
  public class ValleVanDocument
  {
    /// <summary>
    /// Raised by both link kinds; the sender is the clicked Span or Paragraph, and a Tag that is
    /// not a string arrives as null.
    /// </summary>
    public event EventHandler DocumentLinkClicked;

    private FlowDocument myContent = null;
    private string myTitle = null;

    public ValleVanDocument(XElement theXamlXElement, string theFindPattern)
    {
      CreateDocument(theXamlXElement, theFindPattern);
    }

    public ValleVanDocument(FlowDocument theFlowDocument)
    {
      CreateDocument(theFlowDocument);
    }

    /// <summary>
    /// XElement.Parse throws on malformed XAML before any field is set.
    /// </summary>
    public ValleVanDocument(string theXamlString, string theFindPattern)
    {
      CreateDocument(XElement.Parse(theXamlString), theFindPattern);
    }

    private ValleVanDocument()
    {
    }

    public FlowDocument Content
    {
      get { return myContent; }
    }

    public string Title
    {
      get { return myTitle; }
      set { myTitle = value; }
    }


    /// <summary>
    /// Hovering turns the span red and leaving turns it blue, whatever colour it had before.
    /// </summary>
    private void Link_MouseEnter(object theSender, MouseEventArgs e)
    {
      ((Span)theSender).Foreground = Brushes.Red;
      ((Span)theSender).Cursor = Cursors.Hand;
    }

    private void Link_MouseLeave(object theSender, MouseEventArgs e)
    {
      ((Span)theSender).Foreground = Brushes.Blue;
      ((Span)theSender).Cursor = null;
    }

    private void Link_MouseDown(object theSender, MouseButtonEventArgs e)
    {
      if (DocumentLinkClicked != null)
        DocumentLinkClicked(theSender, new DocumentLinkClickEventArgs(((Span)theSender).Tag as string));
    }

    /// <summary>
    /// The brush is compared by reference, so only the shared Brushes.Silver instance counts as
    /// silver. Silver paragraphs go HotPink on hover; all others go Red.
    /// </summary>
    private void QualificationMarkedLink_MouseEnter(object theSender, MouseEventArgs e)
    {
      Paragraph aParagraph = (Paragraph)theSender;
      if (aParagraph.Foreground == Brushes.Silver)
      {
        aParagraph.Foreground = Brushes.HotPink;
      }
      else
      {
        aParagraph.Foreground = Brushes.Red;
      }
      aParagraph.Cursor = Cursors.Hand;
    }

    /// <summary>
    /// Reverses the hover colour: HotPink goes back to Silver and anything else becomes Blue.
    /// </summary>
    private void QualificationMarkedLink_MouseLeave(object theSender, MouseEventArgs e)
    {
      Paragraph aParagraph = (Paragraph)theSender;
      if (aParagraph.Foreground == Brushes.HotPink)
      {
        aParagraph.Foreground = Brushes.Silver;
      }
      else
      {
        aParagraph.Foreground = Brushes.Blue;
      }
      aParagraph.Cursor = null;
    }

    private void QualificationMarkedLink_MouseDown(object theSender, MouseButtonEventArgs e)
    {
      Paragraph aParagraph = (Paragraph)theSender;
      if (DocumentLinkClicked != null)
        DocumentLinkClicked(theSender, new DocumentLinkClickEventArgs(aParagraph.Tag as string));
    }

    /// <summary>
    /// A null or whitespace pattern skips marking. Serialising with DisableFormatting adds no
    /// indentation text between inline elements, and the cast throws if the root is not a
    /// FlowDocument.
    /// </summary>
    private void CreateDocument(XElement theXamlXElement, string theFindPattern)
    {
      XElement aXamlXElement = theXamlXElement;
      if (!string.IsNullOrWhiteSpace(theFindPattern))
        aXamlXElement = GetMarkedXamlXElement(aXamlXElement, theFindPattern);

      myContent = (FlowDocument)XamlReader.Parse(aXamlXElement.ToString(SaveOptions.DisableFormatting));
      // Must run after myContent is assigned, because the walk reads its Blocks.
      SetDocumentMetaInformation();
    }

    private void CreateDocument(FlowDocument theFlowDocument)
    {
      myContent = theFlowDocument;
    }

    /// <summary>
    /// Only Spans below the root's first Section child are marked, and that Section must exist. The
    /// list is copied with ToList first, because ReplaceWith changes the tree while the loop runs.
    /// </summary>
    private XElement GetMarkedXamlXElement(XElement theXamlXElement, string theFindPattern)
    {
      IList<XElement> aSpanXElements = theXamlXElement.Element(XamlEngine.WpfNamespace + "Section").Descendants(XamlEngine.WpfNamespace + "Span").ToList();
      foreach (XElement aXElement in aSpanXElements)
      {
        // Empty spans are skipped. Any other span must hold exactly one direct text node, or
        // Single throws. A span holding only a child Run has descendants but no direct text, so it
        // also throws.
        if (aXElement.DescendantNodes().Count() == 0)
          continue;

        aXElement.Nodes().Where(aNode => aNode is XText).Select(aNode => aNode as XText).Single().
        ReplaceWith(StringColorCoder.GetColoredXamlRunText(aXElement.Nodes().Where(aNode => aNode is XText).Select(aNode => aNode as XText).Single().Value, theFindPattern));
      }

      return theXamlXElement;
    }

    private void SetDocumentMetaInformation()
    {
      foreach (Block aBlock in myContent.Blocks)
      {
        SetDocumentMetaInformation(aBlock);
      }
    }
    /// <summary>
    /// Dispatches on the exact runtime type name, so subclasses with other names fall to default.
    /// It recurses through sections, list items, table cells and paragraph inlines, but not into a
    /// Span's children.
    /// </summary>
    private void SetDocumentMetaInformation(TextElement theTextElement)
    {
      switch (theTextElement.GetType().Name)
      {
        case "Section":
          {
            foreach (Block aBlock in (theTextElement as Section).Blocks)
            {
              SetDocumentMetaInformation(aBlock);
            }
            break;
          }
        case "List":
          {
            foreach (ListItem aListItem in (theTextElement as List).ListItems)
            {
              foreach (Block aBlock in aListItem.Blocks)
              {
                SetDocumentMetaInformation(aBlock);
              }
            }
            break;
          }
        case "Table":
          {
            foreach (TableRowGroup aTableRowGroup in (theTextElement as Table).RowGroups)
            {
              foreach (TableRow aRow in aTableRowGroup.Rows)
              {
                foreach (TableCell aCell in aRow.Cells)
                {
                  foreach (Block aBlock in aCell.Blocks)
                  {
                    SetDocumentMetaInformation(aBlock);
                  }
                }
              }
            }
            break;
          }
        case "Paragraph":
          {
            Paragraph aParagraph = (Paragraph)theTextElement;

            // Each paragraph is offered as a title only until one matches.
            if (myTitle == null)
              SetTitle(aParagraph);

            // A tagged paragraph becomes a single link, so its inlines are not visited and Spans
            // inside it get no handlers.
            if (aParagraph.Tag != null)
              SetPracticeParagraphEventHandlers(aParagraph);
            else
              foreach (Inline anInline in aParagraph.Inlines)
              {
                SetDocumentMetaInformation(anInline);
              }
            break;
          }
        case "Span":
          {
            Span aSpan = (Span)theTextElement;
            if (aSpan.Tag != null)
              SetSpanEventHandlers(aSpan);
            break;
          }
        case "InlineUIContainer":
          if (((InlineUIContainer)theTextElement).Child is Image)
          {
            Image aImage = (Image)((InlineUIContainer)theTextElement).Child;
            // A tag such as "LocationImage::X" qualifies; any other tag, or a non-string tag, is
            // left alone.
            bool aIsLocationImage = aImage.Tag is string && (aImage.Tag as string).StartsWith("LocationImage::");

            if (aIsLocationImage)
            {
              CreateLocationBitmap(aImage);
            }
          }
          break;

        default:
          break;
      }
    }

    private void CreateLocationBitmap(Image theImage)
    {
      // Takes the text between the first and second "::". For example, "LocationImage::A::B"
      // yields "A".
      theImage.Source = new LocationImageCreator((theImage.Tag as string).Split(new string[] { "::" }, StringSplitOptions.None)[1]).Create();
    }
    private void SetTitle(Paragraph theParagraph)
    {
      try
      {
        // The title paragraph needs a red background, white text and font size 24. Its title is
        // the text of the first Run in its first Span. If that shape is missing, the 'as' casts
        // give null, and the resulting exception is swallowed, leaving the title unset.
        if (theParagraph.Background == Brushes.Red && theParagraph.Foreground == Brushes.White && theParagraph.FontSize == 24)
        {
          myTitle = ((theParagraph.Inlines.FirstInline as Span).Inlines.FirstInline as Run).Text;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Handlers are added once for each walk, and each instance walks its document once.
    /// </summary>
    private void SetPracticeParagraphEventHandlers(Paragraph theParagraph)
    {
      theParagraph.MouseEnter += new MouseEventHandler(QualificationMarkedLink_MouseEnter);
      theParagraph.MouseLeave += new MouseEventHandler(QualificationMarkedLink_MouseLeave);
      theParagraph.MouseDown += new MouseButtonEventHandler(QualificationMarkedLink_MouseDown);
    }
    private void SetSpanEventHandlers(Span theSpan)
    {
      theSpan.MouseEnter += new MouseEventHandler(Link_MouseEnter);
      theSpan.MouseLeave += new MouseEventHandler(Link_MouseLeave);
      theSpan.MouseDown += new MouseButtonEventHandler(Link_MouseDown);
    }
  }
}
