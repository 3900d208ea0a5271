/*
 * Builds a five-piece donut pictogram as XAML with the listed pieces enabled and scaled by a fixed
 * factor. The engine converts a survey state string into that list and adds the resulting tag to
 * its drawing container.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public static class AbcdeActionsDonutPictogram
  {
    public static XElement CreateXamlTag( IList<string> thePiecesToEnable )
    {
      AbcdePictogramDonut aDonut = new AbcdePictogramDonut();
      aDonut.CreateData();
      aDonut.EnablePieces( thePiecesToEnable );

      return aDonut.CreateXamlTag( Scale );
    }

    private static double Scale { get; set; } = 0.3125;
  }

  class AbcdeActionsDonutPictogramXamlEngine : XamlEngine
  {
    public XElement GetDrawing( string theSurveyState )
    {
      XElement aDrawingContainer = DrawingContainer;
      aDrawingContainer.Add( AbcdeActionsDonutPictogram.
        CreateXamlTag( ProcessingClipartsCreatorBasics.ConvertSurveyState( theSurveyState ) ) );

      return aDrawingContainer;
    }
  }
}
