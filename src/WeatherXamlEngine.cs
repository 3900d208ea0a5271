using System.Windows;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  internal class WeatherXamlEngine : XamlEngine
  {
    /// <summary>
    /// Creates xaml weather report drawing.
    /// </summary>
    /// <param name="theWeatherReportName"></param>
    public XElement GetDrawing(string theWeatherReportName)
    {
      // The report Canvas is added into the container returned by DrawingContainer; an unknown
      // report name throws from GetReport.
      XElement myContainer = DrawingContainer;
      myContainer.Add(WeatherProvider.Instance.GetReport(theWeatherReportName));
      return myContainer;
    }
  }
}
