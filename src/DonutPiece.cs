/*
 * Builds one ring segment of a donut chart as WPF XAML elements: a closed Path outline and a
 * TextBlock label centred on the segment. The constructor fixes the radii and the span angle, and
 * the caller sets the centre, start, stop and arrow angles. CalculateGeometryData must run before
 * CreatePath, because the path reads the points it computes; until then every corner is (0,0).
 * Angles count clockwise from the top, and every number is written with the invariant culture so
 * the XAML always uses a decimal point.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using System.Windows.Media;
using System.Globalization;

namespace TorneNex.SymeLix
{
  public class DonutPiece
  {
    public string Name { get; set; } = null;

    public string Text { get; set; } = null;

    public Double FontSize { get; set; } = 48.0;

    public double StartAngle { get; set; } = 0.0;

    public double StopAngle { get; set; } = 360.0;

    public double ArrowAngle { get; set; } = 0.0;

    public Double CenterX { get; set; } = 0.0;

    public Double CenterY { get; set; } = 0.0;

    public int Index { get; set; } = 0;

    public Brush FillColor { get; set; } = Brushes.Moccasin;

    public Brush StrokeColor { get; set; } = Brushes.Black;

    public Double StrokeThickness { get; set; } = 1.0;

    private double MiddleRadius { get; set; }

    private Point InnerStartPoint { get; set; }

    private Point InnerStopPoint { get; set; }

    private Point OuterStartPoint { get; set; }

    private Point OuterStopPoint { get; set; }

    private Point MiddleTopPoint { get; set; }

    private Point MiddleEndPoint { get; set; }

    /// <summary>
    /// Replaced by (CenterX, CenterY) in CalculateGeometryData, so this starting value never
    /// reaches the output.
    /// </summary>
    private Point CenterPoint = new Point(200, 200);

    /// <summary>
    /// Only the radii and Angle are set here. StartAngle and StopAngle are set separately, and
    /// nothing keeps Angle equal to their difference.
    /// </summary>
    public DonutPiece(double theAngle, double theInnerRadius, double theOuterRadius)
    {
      InitializeData(theAngle, theInnerRadius, theOuterRadius);
    }

    public double InnerRadius { get; set; }

    public double OuterRadius { get; set; }

    public double Angle { get; set; }

    /// <summary>
    /// Each corner is an offset from the centre plus the centre itself. The two middle points sit
    /// halfway between the rings and are turned by ArrowAngle. The stop edge therefore bends out to
    /// a tip, and the start edge gets a notch of the same angle, so pieces that share an edge angle
    /// fit into each other. The method returns this so calls can be chained.
    /// </summary>
    public DonutPiece CalculateGeometryData()
    {
      CenterPoint = new Point(CenterX, CenterY);
      OuterStartPoint = AddPoints(CenterPoint, ComputePointOnCycle(StartAngle, OuterRadius));
      OuterStopPoint = AddPoints(CenterPoint, ComputePointOnCycle(StopAngle, OuterRadius));
      InnerStartPoint = AddPoints(CenterPoint, ComputePointOnCycle(StartAngle, InnerRadius));
      InnerStopPoint = AddPoints(CenterPoint, ComputePointOnCycle(StopAngle, InnerRadius));

      MiddleTopPoint = AddPoints(CenterPoint, ComputePointOnCycle(StartAngle + ArrowAngle, MiddleRadius));
      MiddleEndPoint = AddPoints(CenterPoint, ComputePointOnCycle(StopAngle + ArrowAngle, MiddleRadius));

      return this;
    }

    /// <summary>
    /// Name and Text default to null, and an XAttribute with a null value throws. Name must
    /// therefore be set before this call, and Text before CreateTextBlock. For solid brushes,
    /// ToString writes a colour string that XAML can parse.
    /// </summary>
    public XElement CreatePath()
    {
      XElement thePath = new XElement(XamlEngine.WpfNamespace + "Path");

      thePath.Add(new XAttribute("Tag", Name));
      thePath.Add(new XAttribute("Stroke", StrokeColor.ToString()));
      thePath.Add(new XAttribute("StrokeThickness", StrokeThickness.ToString(CultureInfo.InvariantCulture.NumberFormat)));
      thePath.Add(new XAttribute("Fill", FillColor.ToString()));
      thePath.Add(CreatePathData());

      return thePath;
    }

    public XElement CreateTextBlock()
    {
      XElement theTextBlock = new XElement(XamlEngine.WpfNamespace + "TextBlock");

      theTextBlock.Add(new XAttribute("Text", Text));
      theTextBlock.Add(new XAttribute("FontFamily", "Verdana"));
      theTextBlock.Add(new XAttribute("FontSize", FontSize.ToString(CultureInfo.InvariantCulture.NumberFormat)));
      theTextBlock.Add(new XAttribute("FontWeight", "Bold"));
      theTextBlock.Add(new XAttribute("Foreground", "White"));

      // The label sits on the middle radius, halfway through the span plus half the arrow shift.
      // For example, StartAngle 0, Angle 90 and ArrowAngle 10 give 50°. This does not depend on
      // CalculateGeometryData; it only needs CenterX and CenterY.
      Point theMiddlePoint = ComputePointOnCycle(StartAngle + (Angle / 2.0) + (ArrowAngle / 2.0), MiddleRadius);
      // Subtracting half the measured text size centres the block on the point, not its top-left
      // corner.
      theTextBlock.Add(new XAttribute("Canvas.Left", (CenterX + theMiddlePoint.X - (GetFormattedTextSize().Width / 2.0)).ToString(CultureInfo.InvariantCulture.NumberFormat)));
      theTextBlock.Add(new XAttribute("Canvas.Top", (CenterY + theMiddlePoint.Y - (GetFormattedTextSize().Height / 2.0)).ToString(CultureInfo.InvariantCulture.NumberFormat)));

      return theTextBlock;
    }

    private void InitializeData(double theAngle, double theInnerRadius, double theOuterRadius)
    {
      InnerRadius = theInnerRadius;
      OuterRadius = theOuterRadius;
      // Halfway between the two rings: inner 100 and outer 200 give 150.
      MiddleRadius = theInnerRadius + ((theOuterRadius - theInnerRadius) / 2.0);
      Angle = theAngle;
    }

    private XElement CreatePathData()
    {
      XElement thePathData = new XElement(XamlEngine.WpfNamespace + "Path.Data");

      thePathData.Add(CreatePathGeometry());

      return thePathData;
    }

    private XElement CreatePathGeometry()
    {
      XElement thePathGeometry = new XElement(XamlEngine.WpfNamespace + "PathGeometry");

      thePathGeometry.Add(CreatePathFigure());

      return thePathGeometry;
    }

    private XElement CreatePathFigure()
    {
      XElement thePathFigure = new XElement(XamlEngine.WpfNamespace + "PathFigure");

      // Without the invariant culture, a German culture would write "1,5", which the "x, y" point
      // syntax would misread.
      thePathFigure.Add(new XAttribute("StartPoint", string.Format("{0}, {1}", OuterStartPoint.X.ToString(CultureInfo.InvariantCulture.NumberFormat), OuterStartPoint.Y.ToString(CultureInfo.InvariantCulture.NumberFormat))));

      thePathFigure.Add(CreatePathFigureSegments());

      return thePathFigure;
    }

    private XElement CreatePathFigureSegments()
    {
      XElement thePathFigureSegments = new XElement(XamlEngine.WpfNamespace + "PathFigure.Segments");

      // The outline runs clockwise along the outer arc, in to the arrow tip, down to the inner
      // ring, back along the inner arc, out through the notch, and closes at the outer start.
      thePathFigureSegments.Add(CreateOuterArcSegment());
      thePathFigureSegments.Add(CreateLineSegment(MiddleEndPoint));
      thePathFigureSegments.Add(CreateLineSegment(InnerStopPoint));
      thePathFigureSegments.Add(CreateInnerArcSegment());
      thePathFigureSegments.Add(CreateLineSegment(MiddleTopPoint));
      thePathFigureSegments.Add(CreateLineSegment(OuterStartPoint));

      return thePathFigureSegments;
    }

    private XElement CreateOuterArcSegment()
    {
      XElement theArcSegment = new XElement(XamlEngine.WpfNamespace + "ArcSegment");

      theArcSegment.Add(new XAttribute("Point", string.Format("{0}, {1}", OuterStopPoint.X.ToString(CultureInfo.InvariantCulture.NumberFormat), OuterStopPoint.Y.ToString(CultureInfo.InvariantCulture.NumberFormat))));
      theArcSegment.Add(new XAttribute("Size", string.Format("{0}, {1}", OuterRadius.ToString(CultureInfo.InvariantCulture.NumberFormat), OuterRadius.ToString(CultureInfo.InvariantCulture.NumberFormat))));
      theArcSegment.Add(new XAttribute("RotationAngle", "0.0"));
      // The flag is fixed, so each arc takes the shorter way between its end points.
      theArcSegment.Add(new XAttribute("IsLargeArc", "False"));
      theArcSegment.Add(new XAttribute("SweepDirection", SweepDirection.Clockwise.ToString()));

      return theArcSegment;
    }

    private XElement CreateInnerArcSegment()
    {
      XElement theArcSegment = new XElement(XamlEngine.WpfNamespace + "ArcSegment");

      theArcSegment.Add(new XAttribute("Point", string.Format("{0}, {1}", InnerStartPoint.X.ToString(CultureInfo.InvariantCulture.NumberFormat), InnerStartPoint.Y.ToString(CultureInfo.InvariantCulture.NumberFormat))));
      theArcSegment.Add(new XAttribute("Size", string.Format("{0}, {1}", InnerRadius.ToString(CultureInfo.InvariantCulture.NumberFormat), InnerRadius.ToString(CultureInfo.InvariantCulture.NumberFormat))));
      theArcSegment.Add(new XAttribute("RotationAngle", "0.0"));
      theArcSegment.Add(new XAttribute("IsLargeArc", "False"));
      // The inner arc runs counterclockwise because it goes from the stop angle back to the start
      // angle.
      theArcSegment.Add(new XAttribute("SweepDirection", SweepDirection.Counterclockwise.ToString()));

      return theArcSegment;
    }

    private XElement CreateLineSegment(Point thePoint)
    {
      XElement theLineSegment = new XElement(XamlEngine.WpfNamespace + "LineSegment");

      theLineSegment.Add(new XAttribute("Point", string.Format("{0}, {1}", thePoint.X.ToString(CultureInfo.InvariantCulture.NumberFormat), thePoint.Y.ToString(CultureInfo.InvariantCulture.NumberFormat))));

      return theLineSegment;
    }

    private Point ComputePointOnCycle(double theAngle, double theRadius)
    {
      // Subtracting 90° puts 0° at the top. Because screen y grows downward, angle 0 with radius
      // 100 gives (0,-100), above the centre, and 90° gives (100,0), to the right, so angles
      // increase clockwise.
      double theRadian = Math.PI / 180.0 * (theAngle - 90.0);

      Double theX = theRadius * Math.Cos(theRadian);
      Double theY = theRadius * Math.Sin(theRadian);

      return new Point(theX, theY);
    }

    private Point AddPoints(Point thePointA, Point thePointB)
    {
      return new Point(thePointA.X + thePointB.X, thePointA.Y + thePointB.Y);
    }

    private Size GetFormattedTextSize()
    {
      // Measures with the same font family, weight and size that CreateTextBlock writes, so the
      // centring offsets match the rendered label.
      FormattedText theFormatedText = new FormattedText(
          Text,
          CultureInfo.CurrentUICulture,
          FlowDirection.LeftToRight,
          new Typeface(new FontFamily("Verdana"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
          FontSize,
          Brushes.Black,
          null,
          TextFormattingMode.Display,
          1.0);

      return new Size(theFormatedText.Width, theFormatedText.Height);
    }
  }
}
