using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// This class provides the weather report data for the weather drawings.
  /// </summary>
  internal class WeatherProvider
  {
    #region members

    private static WeatherProvider myInstance = null;

    private XElement myData = null;
    /// <summary>
    /// Computed at construction from the application root, so that root must be available before
    /// first use.
    /// </summary>
    private readonly string myDataFilePath = string.Format(@"{0}\Data\Weather\WeatherReports.xml", PathProvider.Instance.ApplicationRootDirectoryPath);

    #endregion


    #region construction/destruction

    /// <summary>
    /// Constructs this singleton instance.
    /// </summary>
    private WeatherProvider()
    {
      LoadData();
    }

    #endregion


    #region public properties

    /// <summary>
    /// Returns this singleton instance.
    /// </summary>
    public static WeatherProvider Instance
    {
      get
      {
        // Lazily created, and the constructor loads the file, so a missing or broken file throws
        // on first access every time.
        if (myInstance == null) myInstance = new WeatherProvider();
        return myInstance;
      }
    }

    /// <summary>
    /// Returns list of report labels to choose via popup menu.
    /// </summary>
    public ObservableCollection<string> ReportDisplayTitles
    {
      get
      {
        var myReportTitles = new ObservableCollection<string>();
        // Titles come from the Content of each Canvas Label under every Drawing, sorted by title;
        // a Label without Content throws.
        IEnumerable<string> myTitles = myData.Descendants("Drawing").Elements(XamlEngine.WpfNamespace + "Canvas").Elements(XamlEngine.WpfNamespace + "Label").OrderBy(aLabel => aLabel.Attribute("Content").Value).Select(aLabel => aLabel.Attribute("Content").Value);
        foreach (string myTitle in myTitles)
        {
          myReportTitles.Add(myTitle);
        }
        return myReportTitles;
      }
    }

    /// <summary>
    /// Returns list of report ids to choose via popup menu.
    /// </summary>
    public IList<string> ReportIds
    {
      // Collected from Id elements at any depth, in document order, so the order does not match
      // ReportDisplayTitles.
      get { return myData.Descendants("Id").Select(aId => aId.Value).ToList(); }
    }

    #endregion


    #region public methods

    /// <summary>
    /// Gets xaml drawing of electronic weather report.
    /// </summary>
    public XElement GetReport(string theReportId)
    {
      // Single throws when no report or more than one report has this Id, and every Report must
      // have an Id element.
      return myData.Elements("Report").Where(aReport => aReport.Element("Id").Value == theReportId).Single().Element("Drawing").Element(XamlEngine.WpfNamespace + "Canvas");
    }

    public string GetReportTitle(string theReportId)
    {
      // Requires exactly one Label in the report's Canvas; none or several make Single throw.
      return myData.Elements("Report").Where(aReport => aReport.Element("Id").Value == theReportId).Single().Element("Drawing").Element(XamlEngine.WpfNamespace + "Canvas").Elements(XamlEngine.WpfNamespace + "Label").Select(aLabel => aLabel.Attribute("Content").Value).Single();
    }

    #endregion


    #region implementation

    /// <summary>
    /// Loads whole weather data from file.
    /// </summary>
    private void LoadData()
    {
      try
      {
        myData = XElement.Load(myDataFilePath);
      }
      catch (Exception ex)
      {
        throw new GarbeLor(string.Format("Load Weather data file '{0}' failed.", myDataFilePath), ex);
      }
    }

    #endregion
  }
}
