/*
 * Configures the base donut as a ring of five pieces, A to E, each with its own fill colour, plus
 * the radii, arrow angle and font size used for drawing. The five pieces of 72 degrees cover the
 * full 360, and every piece spans half a PieceAngle on either side of a multiple of PieceAngle.
 */
namespace TorneNex.SymeLix
{
  public class AbcdePictogramDonut : Donut
  {
    public AbcdePictogramDonut()
    {
      NumberOfPieces = 5;
      PieceAngle = 72.0;

      OuterRadius = 160.0;
      InnerRadius = 70.0;
      ArrowAngle = 14.0;

      FontSize = 48.0;

      // Piece A is centred on 0 degrees, so it starts at 4.5 × 72 = 324 and stops at 0.5 × 72 =
      // 36, wrapping past 360. By the same rule piece B spans 36 to 108.
      PiecesParameters.Add( new Donut.PieceParameters
      {
        Id = "A",
        FillColorCode = "#0067FF",
        StartAngle = 5.0 * PieceAngle - 0.5 * PieceAngle,
        StopAngle = 0.0 * PieceAngle + 0.5 * PieceAngle
      } );

      PiecesParameters.Add( new Donut.PieceParameters
      {
        Id = "B",
        FillColorCode = "#00A4FD",
        StartAngle = 1.0 * PieceAngle - 0.5 * PieceAngle,
        StopAngle = 1.0 * PieceAngle + 0.5 * PieceAngle
      } );

      PiecesParameters.Add( new Donut.PieceParameters
      {
        Id = "C",
        FillColorCode = "#FF0C00",
        StartAngle = 2.0 * PieceAngle - 0.5 * PieceAngle,
        StopAngle = 2.0 * PieceAngle + 0.5 * PieceAngle
      } );

      PiecesParameters.Add( new Donut.PieceParameters
      {
        Id = "D",
        FillColorCode = "#808000",
        StartAngle = 3.0 * PieceAngle - 0.5 * PieceAngle,
        StopAngle = 3.0 * PieceAngle + 0.5 * PieceAngle
      } );

      PiecesParameters.Add( new Donut.PieceParameters
      {
        Id = "E",
        FillColorCode = "#BB00FF",
        StartAngle = 4.0 * PieceAngle - 0.5 * PieceAngle,
        StopAngle = 4.0 * PieceAngle + 0.5 * PieceAngle
      } );
    }
  }
}
