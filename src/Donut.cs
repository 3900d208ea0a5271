/*
 * Draws a segmented ring as XAML. Set the piece parameters first. CreateData turns the first
 * NumberOfPieces of them into DonutPiece objects, and EnablePieces may then grey some.
 * CreateXamlTag must come last, because it emits only the pieces already built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// A ring of DonutPiece segments, one per PieceParameters entry. CreateData builds the pieces,
  /// EnablePieces keeps the colour of the listed Ids and greys the others, and CreateXamlTag writes
  /// them into one WPF Canvas, scaled so that the ring fills Width and Height.
  /// </summary>
  public class Donut
  {
    /// <summary>
    /// Input for one piece. Id serves as the piece's Name, which EnablePieces matches, and as its
    /// displayed text.
    /// </summary>
    public class PieceParameters
    {
      public string Id { get; set; }

      public string FillColorCode { get; set; }

      public double StartAngle { get; set; }

      public double StopAngle { get; set; }
    }

    public int NumberOfPieces { get; set; } = 0;

    public double PieceAngle { get; set; } = 0.0;

    public double OuterRadius { get; set; } = 0.0;

    public double InnerRadius { get; set; } = 0.0;

    public double ArrowAngle { get; set; } = 0.0;

    public double FontSize { get; set; } = 48.0;

    public IList<PieceParameters> PiecesParameters { get; } = new List<PieceParameters>();

    private readonly IList<DonutPiece> myPieces = new List<DonutPiece>();

    private const string DisabledFillColorCode = "#D3D3D3";

    public void CreateData()
    {
      myPieces.Clear();

      // Take(NumberOfPieces) limits the pieces: with the default 0 none are built, and a count
      // above the list length builds only the listed ones. Index = myPieces.Count is read before
      // each Add, so the pieces are numbered 0, 1, 2 in list order.
      foreach ( PieceParameters aParameters in PiecesParameters.Take( NumberOfPieces ) )
      {
        // The ring's center lies at (OuterRadius, OuterRadius), so the ring touches the canvas edges.
        myPieces.Add( new DonutPiece( PieceAngle, InnerRadius, OuterRadius )
        {
          Name = aParameters.Id,
          Text = aParameters.Id,
          FontSize = FontSize,
          StartAngle = aParameters.StartAngle,
          StopAngle = aParameters.StopAngle,
          ArrowAngle = ArrowAngle,
          CenterX = OuterRadius,
          CenterY = OuterRadius,
          Index = myPieces.Count,
          FillColor = GetBrush( aParameters.FillColorCode )
        }.CalculateGeometryData() );
      }
    }

    public void EnablePieces( IList<string> thePiecesToEnable )
    {
      // Pieces named in the list are left alone, so an empty list greys every piece. A greyed
      // piece keeps that colour until CreateData rebuilds all pieces.
      foreach ( DonutPiece aPiece in myPieces.Where( aPiece => !thePiecesToEnable.Contains( aPiece.Name ) ) )
      {
        aPiece.FillColor = GetBrush( DisabledFillColorCode );
      }
    }

    public XElement CreateXamlTag( double theScale )
    {
      // Pieces are drawn at unscaled coordinates and the ScaleTransform resizes them, so each
      // canvas side is the ring's diameter times the scale: OuterRadius 100 at scale 0.5 gives
      // "100". The invariant culture keeps a dot as the decimal separator in the XAML.
      string aSize = ( 2.0 * OuterRadius * theScale ).ToString( CultureInfo.InvariantCulture.NumberFormat );
      string aScale = theScale.ToString( CultureInfo.InvariantCulture.NumberFormat );

      XElement aCanvas = new XElement( XamlEngine.WpfNamespace + "Canvas",
        new XAttribute( "Width", aSize ),
        new XAttribute( "Height", aSize ),
        new XElement( XamlEngine.WpfNamespace + "Canvas.RenderTransform",
          new XElement( XamlEngine.WpfNamespace + "ScaleTransform",
            new XAttribute( "ScaleX", aScale ),
            new XAttribute( "ScaleY", aScale ) ) ) );

      foreach ( DonutPiece aPiece in myPieces )
      {
        aCanvas.Add( aPiece.CreatePath() );
        aCanvas.Add( aPiece.CreateTextBlock() );
      }

      return aCanvas;
    }

    private static Brush GetBrush( string theColorCode )
    {
      return new SolidColorBrush( (Color)ColorConverter.ConvertFromString( theColorCode ) );
    }
  }
}
