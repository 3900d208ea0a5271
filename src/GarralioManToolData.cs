/*
 * Holds the per-marker data that the XAML engine attaches to marker rectangles through their Tag,
 * plus an exception type and an XElement comparer. GarralioManMarkerTagData keeps a marker's
 * colour, its class text and one Popup created with it, and the fracture and position subclasses
 * size and fill that popup differently. For position markers, SetPopupDocument loads a procedure
 * document as XAML and rewrites its width setters for the scale factor. It then empties the styles
 * that set a "Blue" value, parses the result into a FlowDocument and shows it in a khaki,
 * bordered, vertically scrolling popup.
 */
#region Using Directives

using System;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Input;

#endregion Using Directives

namespace TorneNex.SymeLix
    {
    public class GarralioManFractureMarkerTagData : GarralioManMarkerTagData
        {
        public  GarralioManFractureMarkerTagData(Brush theMarkerColor)
								: base (theMarkerColor, "Fracture")
            {
            // With Bottom placement and the PlacementTarget that the engine sets to the marker
            // rectangle, the popup opens under the marker, and its 450 x 225 size does not change
            // with the figure's scale.
            MarkerPopup.Placement = PlacementMode.Bottom;
            MarkerPopup.Width     = 450;
            MarkerPopup.Height    = 225;
            }
        }

    public class GarralioManPositionMarkerTagData : GarralioManMarkerTagData
        {
        public  GarralioManPositionMarkerTagData(Brush theMarkerColor)
								: base (theMarkerColor, "Position")
            {
            }

        /// <summary>
        /// theScaleFactor scales the 200 x 280 figure space, so a factor of 1.5 gives a 303 x 420
        /// popup and a document page width of 255px. Each call attaches another MouseLeave handler
        /// to the same popup.
        /// </summary>
        public   void SetPopupDocument
                           (
                            string theProcedureTitle,
                            string theQualification,
				            double  theScaleFactor
                            )
            {
            MarkerPopup.Child  = GetPopupScrollViewer(GetPopupDocument(theProcedureTitle, theQualification, theScaleFactor), theScaleFactor);
            MarkerPopup.Width  = 200 * theScaleFactor + 3;
            MarkerPopup.Height = 280 * theScaleFactor;
            MarkerPopup.HorizontalOffset = -1;
            MarkerPopup.VerticalOffset   =  0;
            MarkerPopup.MouseLeave += new MouseEventHandler(PositionMarkerPopup_MouseLeave);
            }

        private void PositionMarkerPopup_MouseLeave(object theSender, MouseEventArgs e)
            {
            (theSender as Popup).IsOpen = false;
            }

        /// <summary>
        /// The popup child is a border 2 pixels wide in white with 10 pixels of padding on khaki,
        /// holding a ScrollViewer that scrolls only vertically.
        /// </summary>
        private UIElement GetPopupScrollViewer(RichTextBox theDocument, double theScaleFactor)
            {
            ScrollViewer myScrollViewer = new ScrollViewer();

            myScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            myScrollViewer.VerticalScrollBarVisibility   = ScrollBarVisibility.Visible;
            myScrollViewer.Content                       = theDocument;

            Border myBorder              = new Border();
            myBorder.Background          = Brushes.Khaki;
            myBorder.BorderBrush         = Brushes.White;
            myBorder.BorderThickness     = new Thickness(2);
            myBorder.Padding             = new Thickness(10);
            myBorder.Child               = myScrollViewer;

            return myBorder;
            }

        /// <summary>
        /// The XAML is edited as an XElement first, because once XamlReader.Parse has run it is a
        /// live FlowDocument that these XML edits can no longer reach.
        /// </summary>
        private RichTextBox GetPopupDocument
                                (
                                string theProcedureTitle,
                                string theQualification,
				                double  theScaleFactor
                                )
            {
            XElement myDocument = CreatePopupDocument(theProcedureTitle, theQualification);

            ResizePopupDocument    (myDocument, theScaleFactor);
            RemovePopupDocumentLinks(myDocument);

            // The root of the parsed XAML must be a FlowDocument, or the cast throws.
            return new RichTextBox((FlowDocument)XamlReader.Parse(myDocument.ToString(SaveOptions.DisableFormatting)));
            }

        /// <summary>
        /// PositionProvider supplies the file name for the title and qualification pair. It is
        /// placed under Data\Procedures\Text, resolved by DocumentServer and turned into a XAML
        /// string by XhtmlDocumentXamlEngine, and that string is parsed into an XElement.
        /// </summary>
        private XElement CreatePopupDocument
                                (
                                string theProcedureTitle,
                                string theQualification
                                )
            {
            return    XElement.Parse
                                (
                                XhtmlDocumentXamlEngine.GetDocumentXamlString
                                    (
                                    DocumentServer.GetXhtmlDocumentFilePath
                                                       (string.Format
                                                       (
                                                       @"Data\Procedures\Text\{0}",
                                                       PositionProvider.Instance.GetPositionProcedureFileName(theProcedureTitle, theQualification)
                                                       )
                                                       )
                                    )
                                );
            }

        /// <summary>
        /// Sets both the PageWidth and ColumnWidth setters of the first Style under
        /// FlowDocument.Resources to 200 * factor - 45 pixels, so a factor of 1 gives 155px. Single
        /// needs exactly one matching setter of each kind, and a missing element or attribute
        /// throws.
        /// </summary>
        private void ResizePopupDocument(XElement theDocument, double theScaleFactor)
            {
             theDocument
                .Element(XamlEngine.WpfNamespace + "FlowDocument.Resources").Element(XamlEngine.WpfNamespace + "Style")
                .Elements(XamlEngine.WpfNamespace + "Setter").Where(aSetter => aSetter.Attribute("Property").Value == "PageWidth")
                .Single().Attribute("Value").Value = string.Format("{0}px", 200 * theScaleFactor - 45);

             theDocument
                .Element(XamlEngine.WpfNamespace + "FlowDocument.Resources").Element(XamlEngine.WpfNamespace + "Style")
                .Elements(XamlEngine.WpfNamespace + "Setter").Where(aSetter => aSetter.Attribute("Property").Value == "ColumnWidth")
                .Single().Attribute("Value").Value = string.Format("{0}px", 200 * theScaleFactor - 45);
            }

        /// <summary>
        /// Each Setter in the resources whose Value is "Blue" causes the whole element holding it
        /// to be emptied, which removes every setter in it and not only the colour.
        /// </summary>
        private void RemovePopupDocumentLinks(XElement theDocument)
            {
            IList<XElement> myHyperlinkSetters = theDocument
                                                    .Element(XamlEngine.WpfNamespace + "FlowDocument.Resources")
                                                    .Descendants(XamlEngine.WpfNamespace + "Setter")
                                                    .Where(aSetter => aSetter.Attribute("Value").Value == "Blue").ToList();

            for (int i = 0; i < myHyperlinkSetters.Count; i++)
                {
                // Emptying a parent detaches all of its setters, so a later setter from the same
                // parent has a null Parent here and is skipped.
                if (myHyperlinkSetters[i].Parent != null)
                    myHyperlinkSetters[i].Parent.RemoveNodes();
				}
			}
        }

    /// <summary>
    /// One Popup is created per instance and kept for its whole life. MarkerColor is the colour a
    /// marker returns to on MouseLeave, and the engine's click handler sets it to green.
    /// </summary>
    public class GarralioManMarkerTagData
        {
        public GarralioManMarkerTagData
                        (
                        Brush  theMarkerColor,
                        string theMarkerClass
                        )
            {
            myMarkerColor = theMarkerColor;
            myMarkerClass = theMarkerClass;
            myMarkerPopup = new Popup();
            }

        public Brush MarkerColor
            {
            get { return myMarkerColor;          }
            set { myMarkerColor = value;         }
            }

        public Popup MarkerPopup
            {
            get { return myMarkerPopup; }
            }

        public string MarkerClass
            {
            get { return myMarkerClass; }
            }

        private Brush  myMarkerColor = null;

        private string myMarkerClass = null;

        private Popup  myMarkerPopup = null;
        }

    /// <summary>
    /// The engine throws this to wrap failures while building markers; the protected constructor is
    /// the deserialisation constructor that goes with the Serializable attribute.
    /// </summary>
    [Serializable]
    class GarbeLor : ApplicationException
        {
        public GarbeLor()
            {}

        public GarbeLor(string theMessage)
              : base(theMessage)
            {}

        public GarbeLor(string theMessage, Exception theInnerException)
								   : base(theMessage, theInnerException)
            {}

        protected GarbeLor
                                (
                                System.Runtime.Serialization.SerializationInfo theSerializationInfo,
                                System.Runtime.Serialization.StreamingContext  theStreamingContext
                                ) : base(theSerializationInfo, theStreamingContext)
            {}
        }

    /// <summary>
    /// Two elements are equal when their "Titel" attribute texts match exactly, compared ordinally
    /// and case-sensitively. Neither method checks for null, so every element compared must carry
    /// the attribute, and GetHashCode uses the same text so that equal elements hash alike.
    /// </summary>
    public class TitelAttributeEqualityComparer : IEqualityComparer<XElement>
        {
        public bool Equals(XElement theElementA, XElement theElementB)
            {
            return theElementA.Attribute("Titel").Value == theElementB.Attribute("Titel").Value;
            }

        public int GetHashCode(XElement theElement)
            {
            return theElement.Attribute("Titel").Value.GetHashCode();
            }
        }
    }
