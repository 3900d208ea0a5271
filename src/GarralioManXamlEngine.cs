/*
 * Builds WPF XAML as XElement trees for a body figure and creates the marker shapes shown over it.
 * The figure methods start from the base class's DrawingContainer and add a 200 x 280 Canvas
 * holding the body outline. They then append Paths to that Canvas: defect-coloured body parts and
 * organs, a crimson error cross, or orange fracture squares. Shapes come from GarralioManProvider
 * as artefacts whose Figure and optional Shutter hold Ellipse and Polygon symbols, which become
 * GeometryGroup, CombinedGeometry, EllipseGeometry and PathGeometry elements. Marker methods look
 * up fractures through SupplementProvider and positions through PositionProvider and return 10 x
 * 10 Rectangles, and the animated ones carry tag data whose colour their mouse handlers read and
 * write.
 */
#region Using Directives

using System;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Markup;

#endregion Using Directives

namespace TorneNex.SymeLix
    {
    /// <summary>
    /// Uses WpfNamespace and DrawingContainer from the XamlEngine base class.
    /// </summary>
    public class GarralioManXamlEngine : XamlEngine
        {
        /// <summary>
        /// Fill of the body outline in the medical case, error and fracture figures.
        /// </summary>
        private string myDefaultBodyBackgroundColor = "#DCDCDC";

        /// <summary>
        /// The body with a crimson cross over it, for when a figure cannot be shown.
        /// </summary>
        public XElement GetErrorGarralioMan()
            {
            XElement myGarralioMan = DrawingContainer;
            myGarralioMan.Add(GetBodyCanvas(myDefaultBodyBackgroundColor));
            // The cross is appended after the body path, so it is drawn on top of the body.
            myGarralioMan.Element(WpfNamespace + "Canvas").Add
                (
                GetExceptionCross()
                );

            return myGarralioMan;
            }

        /// <summary>
        /// theKeyWords needs a BodyParts child whose BodyPart elements carry Code and Defect
        /// attributes. They may hold Organ elements with a Code attribute, and a missing element or
        /// attribute throws NullReferenceException.
        /// </summary>
        public XElement GetMedicalCaseGarralioMan
                                (
                                XElement theKeyWords
                                )
            {
            XElement myGarralioMan = DrawingContainer;
            myGarralioMan.Add(GetBodyCanvas(myDefaultBodyBackgroundColor));
            // Defects must be added after the body canvas exists, because SetGarralioManDefects
            // looks up the first Canvas child of this container and appends to it.
            SetGarralioManDefects(theKeyWords, myGarralioMan);

            return myGarralioMan;
            }

        /// <summary>
        /// Gives the same body geometry as a standalone Image. theBackgroundColor is pasted in as
        /// the element text of SolidColorBrush.Color, so it must be colour text the XAML parser
        /// accepts, such as "#DCDCDC".
        /// </summary>
        public XElement GetBodyImage
                            (
                            string theBackgroundColor
                            )
            {
            // The body drawing XElement is formatted into the markup through its ToString, and the
            // whole string is then parsed back into one element.
            return
                XElement.Parse
                    (
                    String.Format
                        (
                        "<Image xmlns='{0}'>" +
                        "<Image.Source>" +
                        "<DrawingImage>" +
                        "<DrawingImage.Drawing>" +
                        "<GeometryDrawing>" +
                        "<GeometryDrawing.Geometry>" +
                        "{1}" +
                        "</GeometryDrawing.Geometry>" +
                        "<GeometryDrawing.Brush>" +
                        "<SolidColorBrush>" +
                        "<SolidColorBrush.Color>" +
                        "{2}" +
                        "</SolidColorBrush.Color>" +
                        "</SolidColorBrush>" +
                        "</GeometryDrawing.Brush>" +
                        "</GeometryDrawing>" +
                        "</DrawingImage.Drawing>" +
                        "</DrawingImage>" +
                        "</Image.Source>" +
                        "</Image>",
                        WpfNamespace.NamespaceName,
                        GetBodyDrawing(),
                        theBackgroundColor
                        )
                    );
            }

        /// <summary>
        /// The 200 x 280 size is the figure's coordinate space. The exception cross, marker
        /// coordinates and popup sizing in GarralioManPositionMarkerTagData all assume it.
        /// </summary>
        private XElement GetBodyCanvas
                            (
                            string theBackgroundColor
                            )
            {
            // A Transparent background, unlike no background at all, makes the whole canvas area
            // hit-testable while only the paths are visible.
            return
                new XElement
                        (
                        WpfNamespace + "Canvas",
                        new XAttribute("Background",    "Transparent"),
                        new XAttribute("Width",         "200"       ),
                        new XAttribute("Height",        "280"       ),
                        GetBodyPath(theBackgroundColor)
                        );
            }

        /// <summary>
        /// The body path is the first child of the canvas, so every path appended later draws above
        /// it.
        /// </summary>
        private XElement GetBodyPath
                            (
                            string theBackgroundColor
                            )
            {
            return
                new XElement
                        (
                        WpfNamespace + "Path",
                        new XAttribute("Fill", theBackgroundColor),
                        new XElement
                                (
                                WpfNamespace + "Path.Data",
                                GetBodyDrawing()
                                )
                        );
            }

        private XElement GetBodyDrawing()
            {
            // The body is an artefact like any part, so it goes through the same Figure and
            // Shutter handling.
            return TransformArtefact(GarralioManProvider.Instance.GetBody());
            }

        /// <summary>
        /// Draws two diagonals across the 200 x 280 space, from (25,0) to (175,280) and from
        /// (175,0) to (25,280). The square caps on the 25-wide strokes extend each stroke 12.5 past
        /// its ends, so the cross reaches beyond the top and bottom of the canvas.
        /// </summary>
        private XElement GetExceptionCross()
            {
            return
                new XElement
                        (
                        WpfNamespace + "Path",
                        new XAttribute("Stroke", "Crimson"),
                        new XAttribute("StrokeThickness", "25"),
                        new XAttribute("StrokeStartLineCap", "Square"),
                        new XAttribute("StrokeEndLineCap", "Square"),
                        new XAttribute("Data", "M 25,0 L 175,280 M 175,0 L 25,280")
                        );
            }

        /// <summary>
        /// Paints in two passes so the z-order is fixed, since Canvas children added later draw on
        /// top. With BodyParts A (no organs) then B (organs o1, o2), Reverse visits B then A, so
        /// the canvas gets B, A, o1, o2. Earlier body parts therefore lie above later ones, and
        /// every organ lies above every body part.
        /// </summary>
        private void SetGarralioManDefects
                        (
                        XElement theKeyWords,
                        XElement theGarralioMan
                        )
            {
            foreach 
                (
                XElement myBodyPart in theKeyWords
                        .Element("BodyParts")
                        .Elements("BodyPart")
                        .Reverse()
                )
                {
                // Each body part becomes a Path filled with its defect colour and shaped by the
                // "Part" artefact named by its Code.
                theGarralioMan
                    .Element(WpfNamespace + "Canvas")
                    .Add
                        (
                        new XElement
                            (
                            WpfNamespace + "Path",
                            new XAttribute("Fill", GetDefectColor(myBodyPart)),
                            new XElement
                                    (
                                    WpfNamespace + "Path.Data",
                                    GetDrawing("Part", myBodyPart.Attribute("Code").Value)
                                    )
                            )
                        );
                }

            foreach 
                (
                XElement myBodyPart in theKeyWords
                        .Element("BodyParts")
                        .Elements("BodyPart")
                        .Reverse()
                )
                {
                // Organ paths take their fill from the enclosing body part's Defect through
                // GetDefectColor, and their shape from the "Organ" artefact named by the organ's
                // Code.
                foreach 
                    (
                    XElement myOrgan in myBodyPart.Elements("Organ")
                    )
                    {
                    theGarralioMan
                        .Element(WpfNamespace + "Canvas")
                        .Add
                            (
                            new XElement
                                (
                                WpfNamespace + "Path",
                                new XAttribute("Fill", GetDefectColor(myBodyPart.Attribute("Defect").Value)),
                                new XElement
                                        (
                                        WpfNamespace + "Path.Data",
                                        GetDrawing("Organ", myOrgan.Attribute("Code").Value)
                                        )
                                )
                            );
                    }
                }
            }

        /// <summary>
        /// A body part without organs is filled with the defect colour itself. A part with organs
        /// gets the defect area colour instead, and its organs are then painted over it in the
        /// defect colour.
        /// </summary>
        private String GetDefectColor
                            (
                            XElement theBodyPart
                            )
            {
            if (theBodyPart.Elements("Organ").Count() == 0)
                return     GarralioManProvider.Instance
                                .GetDefectColor(theBodyPart.Attribute("Defect").Value);
            else
                return     GarralioManProvider.Instance
                                .GetDefectAreaColor(theBodyPart.Attribute("Defect").Value);
            }

        private String GetDefectColor
                            (
                            string theOrganDefect
                            )
            {
            return     GarralioManProvider.Instance
                        .GetDefectColor(theOrganDefect);
            }

        /// <summary>
        /// Looks up one artefact by class and title and returns its geometry; the class texts used
        /// in this file are "Part" and "Organ".
        /// </summary>
        public XElement GetDrawing
                            (
                            string theClass,
                            string theTitle
                            )
            {
            return TransformArtefact
                        (
                        GarralioManProvider.Instance
                            .GetArtefact(theClass, theTitle)
                        );
            }

        /// <summary>
        /// Returns a marker symbol for each marker point of the artefact instead of its outline.
        /// </summary>
        public XElement GetInscribing
                            (
                            string theClass,
                            string theTitle
                            )
            {
            return InscribeArtefact
                        (
                        GarralioManProvider.Instance
                            .GetArtefact(theClass, theTitle)
                        );
            }

        /// <summary>
        /// Works like GetDrawing for several titles at once, combining them into one NonZero
        /// GeometryGroup.
        /// </summary>
        public XElement GetDrawings
                            (
                            string theClass,
                            IList theTitles
                            )
            {
            return TransformArtefacts
                        (
                        GarralioManProvider.Instance
                            .GetArtefacts(theClass, theTitles)
                        );
            }

        /// <summary>
        /// Every artefact needs a Figure element. When a Shutter is also present, only the parts of
        /// the figure lying inside the shutter are kept.
        /// </summary>
        private XElement TransformArtefact
                                (
                                XElement theArtefact
                                )
            {
            // The result is wrapped in a GeometryGroup in both branches, so callers get the same
            // element type whichever branch runs.
            XElement myDrawing = new XElement
                                        (
                                        WpfNamespace + "GeometryGroup"
                                        );

            XElement myElliAreal = theArtefact.Element("Figure");
            XElement myElliMask  = theArtefact.Element("Shutter");

            if (myElliMask != null)
                {
                myDrawing.Add(GetDrawing(myElliAreal, myElliMask));
                }
            else
                {
                myDrawing.Add(GetDrawing(myElliAreal));
                }

            return myDrawing;
            }

        /// <summary>
        /// Each marker point becomes a circle of radius 3 with a horizontal and a vertical line,
        /// each 12 long, through it. A point (50,80) gives a circle at 50,80 and lines from 44,80
        /// to 56,80 and from 50,74 to 50,86.
        /// </summary>
        private XElement InscribeArtefact
                                (
                                XElement theArtefact
                                )
            {
            // With the NonZero fill rule, overlapping marker circles fill as one shape instead of
            // cancelling each other where they overlap.
            XElement myInscribing = new XElement
                                            (
                                            WpfNamespace + "GeometryGroup",
                                            new XAttribute("FillRule", "NonZero")
                                            );

            // GetMarkers returns System.Drawing.Point values, so the coordinates written are
            // integers.
            foreach (System.Drawing.Point myMarker in GarralioManProvider.Instance.GetMarkers(theArtefact))
                {
                XElement myDrawing = new XElement
                                            (
                                            WpfNamespace + "GeometryGroup",
                                            new XElement
                                                (
                                                WpfNamespace + "EllipseGeometry",

                                                new XAttribute
                                                        (
                                                        "Center",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            myMarker.X.ToString(),
                                                            myMarker.Y.ToString()
                                                            )
                                                        ),
                                                new XAttribute("RadiusX", "3" ),
                                                new XAttribute("RadiusY", "3" )
                                                ),
                                            new XElement
                                                (
                                                WpfNamespace + "LineGeometry",
                                                new XAttribute
                                                        (
                                                        "StartPoint",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            (myMarker.X - 6).ToString(),
                                                            myMarker.Y.ToString()
                                                            )
                                                        ),
                                                new XAttribute
                                                        (
                                                        "EndPoint",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            (myMarker.X + 6).ToString(),
                                                            myMarker.Y.ToString()
                                                            )
                                                        )
                                                ),
                                            new XElement
                                                (
                                                WpfNamespace + "LineGeometry",
                                                new XAttribute
                                                        (
                                                        "StartPoint",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            myMarker.X.ToString(),
                                                            (myMarker.Y - 6).ToString()
                                                            )
                                                        ),
                                                new XAttribute
                                                        (
                                                        "EndPoint",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            myMarker.X.ToString(),
                                                            (myMarker.Y + 6).ToString()
                                                            )
                                                        )
                                                )
                                            );
                myInscribing.Add(myDrawing);
                }

            return myInscribing;
            }

        /// <summary>
        /// Each artefact keeps its own Figure and Shutter handling, and the outer NonZero group
        /// lets overlapping artefacts fill as one area.
        /// </summary>
        private XElement TransformArtefacts
                                (
                                XElement[] theArtefacts
                                )
            {
            XElement myDrawing = new XElement
                                        (
                                        WpfNamespace + "GeometryGroup",
                                        new XAttribute("FillRule", "NonZero")
                                        );

            foreach (XElement myArtefact in theArtefacts)
                {
                myDrawing.Add(TransformArtefact(myArtefact));
                }

            return myDrawing;
            }

        /// <summary>
        /// CombinedGeometry in Intersect mode keeps only the area common to both geometries:
        /// Geometry1 is the figure and Geometry2 the shutter that cuts it.
        /// </summary>
        private XElement GetDrawing
                            (
                            XElement theFigure,
                            XElement theShutter
                            )
            {
            XElement myDrawing = new XElement
                                        (
                                        WpfNamespace + "GeometryGroup",
                                        new XElement
                                            (
                                            WpfNamespace + "CombinedGeometry",
                                            new XAttribute
                                                    (
                                                    "GeometryCombineMode",
                                                    "Intersect"
                                                    ),
                                            new XElement
                                                    (
                                                    WpfNamespace + "CombinedGeometry.Geometry1",
                                                    GetGeometry(theFigure)
                                                    ),
                                            new XElement
                                                    (
                                                    WpfNamespace + "CombinedGeometry.Geometry2",
                                                    GetGeometry(theShutter)
                                                    )
                                            )
                                        );

            return myDrawing;
            }

        /// <summary>
        /// Without a shutter, the figure geometry is used as it is.
        /// </summary>
        private XElement GetDrawing
                            (
                            XElement theFigure
                            )
            {
            return GetGeometry(theFigure);
            }

        /// <summary>
        /// Symbol names are compared as full XName text, so the symbols must be in no namespace,
        /// since a namespaced Ellipse reads "{ns}Ellipse" and throws. A Figure or Shutter with no
        /// children gives an empty GeometryGroup.
        /// </summary>
        private XElement GetGeometry
                                (
                                XElement theSymbols
                                )
            {
            XElement myGeometry = new XElement
                                        (
                                        WpfNamespace + "GeometryGroup"
                                        );

            foreach (XElement mySymbol in theSymbols.Elements())
                {
                switch (mySymbol.Name.ToString())
                    {
                    case "Ellipse": myGeometry.Add(GetEllipseGeometry(mySymbol));
                                    break;

                    case "Polygon": myGeometry.Add(GetPolygonGeometry(mySymbol));
                                    break;
 
                    // Any other symbol name stops the whole drawing with
                    // ArgumentOutOfRangeException.
                    default       : throw new ArgumentOutOfRangeException
                                        (
                                        String.Format
                                            (
                                            "Get XAML from unknwon symbol '{0}' failed.",
                                            mySymbol.Name.ToString()
                                            )
                                        );
                    }
                }

            return myGeometry;
            }

        /// <summary>
        /// Needs Center and Radius children with X and Y attributes. The values are copied as text
        /// without parsing, so they must already use the invariant number format XAML reads, such
        /// as "12.5".
        /// </summary>
        private XElement GetEllipseGeometry
                                (
                                XElement theEllipse
                                )
            {
            XElement myGeometry = new XElement
                                        (
                                        WpfNamespace + "EllipseGeometry",
                                        new XAttribute
                                                (
                                                "Center",
                                                String.Format
                                                    (
                                                    "{0},{1}",
                                                    theEllipse.Element("Center").Attribute("X").Value,
                                                    theEllipse.Element("Center").Attribute("Y").Value
                                                    )
                                                ),
                                        new XAttribute
                                                (
                                                "RadiusX",
                                                theEllipse.Element("Radius").Attribute("X").Value
                                                ),
                                        new XAttribute
                                                (
                                                "RadiusY",
                                                theEllipse.Element("Radius").Attribute("Y").Value
                                                )
                                        );

            return myGeometry;
            }

        /// <summary>
        /// The first Point becomes StartPoint, the rest form one PolyLineSegment, and IsClosed
        /// joins the last point back to the first. Points (0,0), (10,0), (10,10) give StartPoint
        /// "0,0" and Points "10,0 10,10". A polygon without any Point throws on myPoints[0].
        /// </summary>
        private XElement GetPolygonGeometry
                                (
                                XElement thePolygon
                                )
            {
            XElement[] myPoints = thePolygon.Elements("Point").ToArray();

            XElement myGeometry = new XElement
                                        (
                                        WpfNamespace + "PathGeometry",
                                        new XElement
                                                (
                                                WpfNamespace + "PathFigure",
                                                new XAttribute
                                                        (
                                                        "StartPoint",
                                                        String.Format
                                                            (
                                                            "{0},{1}",
                                                            myPoints[0].Attribute("X"   ).Value,
                                                            myPoints[0].Attribute("Y"   ).Value
                                                            )
                                                        ),
                                                new XAttribute("IsClosed", "True"),
                                                new XElement
                                                        (
                                                        WpfNamespace + "PolyLineSegment",
                                                        new XAttribute
                                                                (
                                                                "Points",
                                                                GetPolygonGeometryPoints(myPoints)
                                                                )
                                                        )
                                                )
                                        );

            return myGeometry;
            }

        /// <summary>
        /// Starts at index 1 because index 0 is already the StartPoint. Each pair is followed by a
        /// space, which TrimEnd removes from the last one, and a single point gives an empty
        /// string.
        /// </summary>
        private string GetPolygonGeometryPoints
                            (
                            XElement[] thePoints
                            )
            {
            StringBuilder myPointDrawing = new StringBuilder();

            for (short i = 1; i < thePoints.Length; i++)
                {
                myPointDrawing.AppendFormat
                    (
                    "{0},{1} ", 
                    thePoints[i].Attribute("X"   ).Value,
                    thePoints[i].Attribute("Y"   ).Value
                    );
                }
            return myPointDrawing.ToString().TrimEnd();
            }

        /// <summary>
        /// theFractureData needs a Title attribute, which is copied onto the container. With
        /// "Fraktur: " removed, the title becomes the fracture lookup key, so "Fraktur: X" is
        /// looked up as "X", and Replace removes that text wherever it occurs, not only at the
        /// start.
        /// </summary>
        public XElement GetFractureGarralioMan(XElement theFractureData)
            {
            XElement myGarralioMan = DrawingContainer;
            myGarralioMan.Add(new XAttribute("Title", theFractureData.Attribute("Title").Value));
            myGarralioMan.Add(GetBodyCanvas(myDefaultBodyBackgroundColor));
            // All fracture markers go into one orange Path, appended after the body path so they
            // are drawn over it.
            myGarralioMan.Element(WpfNamespace + "Canvas").Add(GetFractureMarkerPath
                                                                        (
                                                                        theFractureData.Attribute("Title").Value.Replace("Fraktur: ", ""),
                                                                        "Orange"
                                                                        )
                                                                );

            return myGarralioMan;
            }

        /// <summary>
        /// Builds one rectangle per fracture marker. The whole batch fails with a
        /// GarbeLor if any title or marker cannot be read.
        /// </summary>
        public IList<Rectangle> GetFractureMarkerDrawings
                                    (
                                    IList theTitles,
                                    string theLaterality,
                                    bool   theIsAnimated
                                    )
            {
            try
                {
                IList<Rectangle> myMarkerDrawings = new List<Rectangle>();

                // Every entry of theTitles must be a string, because any other type fails the cast
                // and is wrapped like the other failures.
                foreach (string myTitle in theTitles)
                    {
                    XElement myFracture     = SupplementProvider.Instance.GetFracture(myTitle);

                    // A fracture without a GarralioManMarkers element throws here, while one with
                    // an empty marker list adds nothing.
                    foreach (XElement myMarkerSpecification in myFracture.Element("GarralioManMarkers").Elements("GarralioManMarker"))
                        {
                        // A null theLaterality keeps every marker, and a marker without a
                        // Laterality attribute is kept for any side. Otherwise the texts must
                        // match exactly, so "Right" keeps "Right" and unmarked markers but drops
                        // "Left".
                        if   (
                                (theLaterality                       == null)                ||
                                (myMarkerSpecification.Attribute("Laterality") == null)      ||
                                (myMarkerSpecification.Attribute("Laterality").Value == theLaterality)
                             )
                            {
                            // Animated markers get a tooltip, mouse handlers and fracture tag
                            // data, while plain ones are bare blue squares.
                            if (theIsAnimated)
                                {
                                // X and Y are parsed with the invariant culture, so "12.5" means
                                // twelve and a half whatever the system's culture.
                                myMarkerDrawings.Add
                                    (
                                    GetAnimatedFractureMarkerDrawing
                                            (
                                            Double.Parse(myMarkerSpecification.Attribute("X").Value, CultureInfo.InvariantCulture),
                                            Double.Parse(myMarkerSpecification.Attribute("Y").Value, CultureInfo.InvariantCulture),
                                            GetFractureMarkerToolTip(myTitle, myMarkerSpecification)
                                            )
                                    );
                                }
                            else
                                {
                                myMarkerDrawings.Add
                                    (
                                    GetMarkerDrawing
                                            (
                                            Double.Parse(myMarkerSpecification.Attribute("X").Value, CultureInfo.InvariantCulture),
                                            Double.Parse(myMarkerSpecification.Attribute("Y").Value, CultureInfo.InvariantCulture)
                                            )
                                    );
                                }
                            }
                        }
                    }

                return myMarkerDrawings;
                }
            catch (Exception theException)
                {
                // Every failure, whether from the lookup, a missing element or a bad number, is
                // wrapped here, so callers see one GarbeLor and never get a partial list.
                throw new GarbeLor("Get Fracture Marker Drawings from fracture titles failed.", theException);
                }
            }

        /// <summary>
        /// Works like GetFractureMarkerDrawings, but items are resolved to positions according to
        /// theItemsMode and no laterality filter applies. Animated markers use the position's Title
        /// as tooltip and carry position tag data, whose popup stays empty until SetPopupDocument
        /// is called on it.
        /// </summary>
        public IList<Rectangle> GetPositionMarkerDrawings
                                    (
                                    IList  theItems,
                                    string theItemsMode,
                                    string theQualification,
                                    bool   theIsAnimated
                                    )
            {
            try
                {
                IList<Rectangle> myMarkerDrawings = new List<Rectangle>();

                // theItems must contain only XElement objects; any other element type fails the
                // cast, and the whole call is wrapped in a GarbeLor.
                foreach (XElement myItem in theItems)
                    {
                    XElement myPosition   = GetPosition(myItem, theItemsMode);

                    // Each position must have a GarralioManMarkers element, and every marker in it
                    // produces one rectangle.
                    foreach (XElement myMarkerSpecification in myPosition.Element("GarralioManMarkers").Elements("GarralioManMarker"))
                        {
                        if (theIsAnimated)
                            {
                            myMarkerDrawings.Add
                                (
                                GetAnimatedPositionMarkerDrawing
                                        (
                                        Double.Parse(myMarkerSpecification.Attribute("X").Value, CultureInfo.InvariantCulture),
                                        Double.Parse(myMarkerSpecification.Attribute("Y").Value, CultureInfo.InvariantCulture),
                                        myPosition.Attribute("Title").Value
                                        )
                                );
                            }
                        else
                            {
                            myMarkerDrawings.Add
                                (
                                GetMarkerDrawing
                                        (
                                        Double.Parse(myMarkerSpecification.Attribute("X").Value, CultureInfo.InvariantCulture),
                                        Double.Parse(myMarkerSpecification.Attribute("Y").Value, CultureInfo.InvariantCulture)
                                        )
                                );
                            }
                        }
                    }

                return myMarkerDrawings;
                }
            catch (Exception theException)
                {
                // Wraps any failure, including an unsupported theItemsMode, so no partial list is
                // returned.
                throw new GarbeLor("Get Position Marker Drawings from position items failed.", theException);
                }
            }


        /// <summary>
        /// theItemsMode must be exactly "Titles" or "Diagnoses", compared case-sensitively. Both
        /// modes use the item's DisplayTitle attribute as the key, looked up either by title or by
        /// diagnose.
        /// </summary>
        private XElement GetPosition
                                (
                                XElement theItem,
		                        string   theItemsMode
                                )
            {
            if      (theItemsMode == "Titles"   ) return PositionProvider.Instance.GetPositionByTitle   (theItem.Attribute("DisplayTitle").Value);
            else if (theItemsMode == "Diagnoses") return PositionProvider.Instance.GetPositionByDiagnose(theItem.Attribute("DisplayTitle").Value);
           
            // Any other mode throws ArgumentOutOfRangeException, which GetPositionMarkerDrawings
            // wraps in a GarbeLor.
            throw new ArgumentOutOfRangeException
                ("theItemsMode", string.Format("Get position from item'{0}' failed. Items mode '{1}' not supported.", theItem.Attribute("DisplayTitle").Value, theItemsMode));
            }

        /// <summary>
        /// Builds one Path whose data text holds a closed square subpath for each marker of the
        /// fracture, so a fracture with an empty marker list gives a Path with empty data.
        /// </summary>
        private XElement GetFractureMarkerPath(string theTitle, string theColor)
            {
            try
                {
                StringBuilder myMarkerPathData = new StringBuilder("");
                XElement      myFracture       = SupplementProvider.Instance.GetFracture(theTitle);

                foreach (XElement myMarkerSpecification in myFracture.Element("GarralioManMarkers").Elements("GarralioManMarker"))
                    {
                    // Two markers at (50,80) and (60,90) give "M 45,75 h10 v10 h-10 Z M 55,85 h10
                    // v10 h-10 Z ", where the trailing space separates the subpaths.
                    myMarkerPathData.Append(GetMarkerPath(Double.Parse(myMarkerSpecification.Attribute("X").Value, CultureInfo.InvariantCulture),Double.Parse(myMarkerSpecification.Attribute("Y").Value, CultureInfo.InvariantCulture)));
                    }

                // The data string becomes the element text of Path.Data, which XAML reads as path
                // markup.
                return     new XElement
                                (
                                WpfNamespace + "Path",
                                new XAttribute("Fill", theColor),
                                new XElement
                                        (
                                        WpfNamespace + "Path.Data",
                                        myMarkerPathData.ToString()
                                        )
                                );
                }
            catch (Exception theException)
                {
                // The message carries the title as it was looked up, with "Fraktur: " already
                // removed by the caller.
                throw new GarbeLor
                              (string.Format("Get Fracture Marker Path from Fracture Title '{0}' failed.", theTitle), theException);
                }
            }

        /// <summary>
        /// This size is shared by rectangle markers and fracture path squares, and both centre on
        /// the marker point by subtracting half of it, so changing it resizes both kinds alike.
        /// </summary>
        private static double myMarkerWidth  = 10;
        private static double myMarkerHeight = 10;

        /// <summary>
        /// The Tag must be set straight after creation. The MouseLeave and click handlers cast Tag
        /// to GarralioManMarkerTagData and would fail on a marker without one.
        /// </summary>
        private Rectangle GetAnimatedFractureMarkerDrawing(double theX, double theY, string theToolTip)
            {
            Rectangle myMarkerDrawing = GetAnimatedMarkerDrawing(theX, theY, theToolTip);

            // Blue matches the initial Fill from GetMarkerDrawing, so MouseLeave restores blue
            // until the marker is clicked. The popup is then anchored to the marker, so its Bottom
            // placement opens it under the square.
            myMarkerDrawing.Tag = new GarralioManFractureMarkerTagData(Brushes.Blue);
            (myMarkerDrawing.Tag as GarralioManFractureMarkerTagData).MarkerPopup.PlacementTarget = myMarkerDrawing;

            return myMarkerDrawing;
            }

        /// <summary>
        /// Same as the fracture variant, except that the popup gets no PlacementTarget here.
        /// </summary>
        private Rectangle GetAnimatedPositionMarkerDrawing(double theX, double theY, string theToolTip)
            {
            Rectangle myMarkerDrawing = GetAnimatedMarkerDrawing(theX, theY, theToolTip);

            // The Tag is set before the marker is returned, because its MouseLeave and click
            // handlers cast it.
            myMarkerDrawing.Tag = new GarralioManPositionMarkerTagData(Brushes.Blue);

            return myMarkerDrawing;
            }

        /// <summary>
        /// Hover turns the marker red with a hand cursor, and leaving restores the colour stored in
        /// the Tag. A left-button release turns it green and also stores green in the Tag, so the
        /// marker stays green after the pointer leaves.
        /// </summary>
        private Rectangle GetAnimatedMarkerDrawing(double theX, double theY, string theToolTip)
            {
            Rectangle myMarkerDrawing       = GetMarkerDrawing(theX, theY);
            myMarkerDrawing.ToolTip         = theToolTip;
            myMarkerDrawing.MouseEnter     += (object theObject, MouseEventArgs          e) =>  {
                                                                                                ((Rectangle)theObject).Fill   = Brushes.Red;
                                                                                                ((Rectangle)theObject).Cursor = Cursors.Hand;
                                                                                                };
            // Restores the stored colour rather than a fixed blue, so a clicked marker keeps its
            // green.
            myMarkerDrawing.MouseLeave     += (object theObject, MouseEventArgs          e) =>  {
                                                                                                ((Rectangle)theObject).Fill   =           ((GarralioManMarkerTagData)((Rectangle)theObject).Tag).MarkerColor;
                                                                                                ((Rectangle)theObject).Cursor = null;
                                                                                                };
            myMarkerDrawing.MouseLeftButtonUp += (object theObject, MouseButtonEventArgs    e) =>  {
                                                                                                ((Rectangle)theObject).Fill   = Brushes.Green;
                                                                                                ((GarralioManMarkerTagData)((Rectangle)theObject).Tag).MarkerColor = Brushes.Green;
                                                                                                };
            return myMarkerDrawing;
            }

        /// <summary>
        /// Margin offsets the 10 x 10 square by half its size, so its centre sits on (theX, theY):
        /// a marker at (50,80) gets a left and top margin of 45 and 75.
        /// </summary>
        private Rectangle GetMarkerDrawing(double theX, double theY)
            {
            Rectangle myMarkerDrawing = new Rectangle();

            // Only the left and top margins are set, and the right and bottom margins stay 0.
            myMarkerDrawing.Margin    = new Thickness(theX - myMarkerWidth /2, theY -myMarkerHeight/2,0,0);
            myMarkerDrawing.Width     = myMarkerWidth;
            myMarkerDrawing.Height    = myMarkerHeight;
            myMarkerDrawing.Fill      = Brushes.Blue;

            return myMarkerDrawing;
            }

        /// <summary>
        /// Draws the same square as GetMarkerDrawing as path markup: a move to the top-left corner,
        /// then relative h and v lines, where h-{2} gives "h-10". The invariant culture keeps the
        /// decimal separator a dot, as path markup needs.
        /// </summary>
        private string GetMarkerPath(double theX, double theY)
            {
            return String.Format(CultureInfo.InvariantCulture, "M {0},{1} h{2} v{3} h-{2} Z ",
                                    theX - myMarkerWidth /2,
                                    theY - myMarkerHeight/2,
                                    myMarkerWidth,
                                    myMarkerHeight
                                );
            }

        /// <summary>
        /// A marker without Laterality gets the plain title. "Right" adds " - rechts", and any
        /// other value, including "Left", adds " - links".
        /// </summary>
        private string GetFractureMarkerToolTip(string aTitle, XElement aMarkerSpecification)
            {
            XAttribute     myLateralityAttribute            = aMarkerSpecification.Attribute("Laterality");

            if (myLateralityAttribute == null) return aTitle;

            return string.Format("{0} - {1}", aTitle, myLateralityAttribute.Value == "Right" ?  "rechts" : "links");
            }

        }
    }
