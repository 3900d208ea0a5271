/*
 * Loads one XML file of positions into memory and answers lookups over it: positions by title, id
 * or diagnose, the drawing for a position and qualification id, figure sizes, procedure file names
 * and procedure titles. PositionXamlEngine turns a drawing's Figure element into a WPF Canvas,
 * written as XAML, with paths for patient and equipment geometry and an optional text label. The
 * lookups and the XAML engine all read the one PositionProvider instance, and LoadData can replace
 * its data. Most lookups use Single, so each title, id or diagnose is expected on exactly one
 * position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Windows;


namespace TorneNex.SymeLix
{
  public class PositionProvider
  {
    #region singleton

    private static PositionProvider myInstance;

    /// <summary>
    /// Root element of the loaded file. Every query below reads it afresh, so data replaced by a
    /// later LoadData is seen by all of them.
    /// </summary>
    private XElement myData = null;
    /// <summary>
    /// Field initializers run before the constructor body, so this path is already set when
    /// LoadData runs. It points to Data\Positions\Positions.xml below the root directory that
    /// PathProvider reports.
    /// </summary>
    private readonly string myDataFilePath = $"{PathProvider.Instance.ApplicationRootDirectoryPath}\\Data\\Positions\\Positions.xml";

    /// <summary>
    /// The constructor loads the file at once. A missing or malformed file makes the first Instance
    /// access throw a GarbeLor.
    /// </summary>
    private PositionProvider()
    {
      LoadData();
    }

    public static PositionProvider Instance
    {
      get
      {
        // If the constructor throws, the assignment never happens and myInstance stays null, so
        // the next access tries to load the file again.
        if (myInstance == null) myInstance = new PositionProvider();
        return myInstance;
      }
    }

    #endregion

    #region accessors

    public XElement PositionsData { get { return myData; } }

    public ObservableCollection<string> Positions
    {
      get
      {
        // A new collection is built on each access as a snapshot of the titles at that moment, and
        // adding to it does not change the XML. A Position without a Title attribute yields null
        // here, and reading title.Value then throws NullReferenceException.
        ObservableCollection<string> positions = new ObservableCollection<string>();
        foreach (XAttribute title in PositionTitles) { positions.Add(title.Value); }
        return positions;
      }
    }

    /// <summary>
    /// These queries are lazy and run again on each enumeration. A Position that lacks the
    /// attribute gives a null entry rather than being skipped.
    /// </summary>
    public IEnumerable<XAttribute> PositionTitles { get { return myData.Elements("Position").Select(aPosition => aPosition.Attribute("Title")); } }

    public IEnumerable<XAttribute> PositionDiagnoses { get { return myData.Elements("Position").Select(aPosition => aPosition.Attribute("Diagnose")); } }

    public IEnumerable<XAttribute> PositionIds { get { return myData.Elements("Position").Select(aPosition => aPosition.Attribute("Id")); } }

    /// <summary>
    /// Each access returns a new comparer.
    /// </summary>
    public PositionWeightingComparer PositionWeightingComparer { get { return new PositionWeightingComparer(); } }

    public IEnumerable<XElement> PositionProcedureTitles
    {
      get
      {
        // Descendants finds Drawing elements at any depth, and each must have a Procedure/Title,
        // or the projection throws NullReferenceException. ElementValueEqualityComparer removes
        // duplicates, and Distinct keeps the first occurrence in document order.
        return myData.Descendants("Drawing").Select(aDrawing => aDrawing.Element("Procedure").Element("Title"))
                                .Distinct(new ElementValueEqualityComparer());
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Uses two Single steps: exactly one Position with the title, then exactly one of its Drawings
    /// whose Qualifications list a matching QualificationId. A drawing that lists ids A and B
    /// matches both A and B. Zero or several matches at either step throw
    /// InvalidOperationException, which is not wrapped in GarbeLor.
    /// </summary>
    public XElement GetDrawingSpecification(string theTitle, string theQualificationId)
    {
      return myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Title")).Value == theTitle)).Single().Element("Drawings").Elements("Drawing").
        Where(aDrawing => aDrawing.Element("Qualifications").Elements("QualificationId").Where(aQualificationId => ((aQualificationId.Value) == theQualificationId)).Any()).Single();
    }

    /// <summary>
    /// Uses the same two-step match as the title overload, keyed by the Id attribute instead.
    /// </summary>
    public XElement GetDrawingSpecificationByPositionId(string theId, string theQualificationId)
    {
      return myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Id")).Value == theId)).Single().Element("Drawings").Elements("Drawing").
        Where(aDrawing => aDrawing.Element("Qualifications").Elements("QualificationId").Where(aQualificationId => ((aQualificationId.Value) == theQualificationId)).Any()).Single();
    }

    /// <summary>
    /// Unlike the other lookups, this one takes the first match in document order when several
    /// drawings share a procedure title. It throws InvalidOperationException only when no drawing
    /// has that title.
    /// </summary>
    public XElement GetDrawingSpecification(string theProcedureTitle)
    {
      return myData.Descendants("Drawing").Where(aDrawing => ((aDrawing.Element("Procedure").Element("Title")).Value == theProcedureTitle)).First();
    }

    public XElement GetPositionByTitle(string thePositionTitle)
    {
      XElement position;

      try
      {
        // Single throws both when no position has the title and when the title is duplicated. Both
        // cases surface as the same GarbeLor.
        position = myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Title")).Value == thePositionTitle)).Single();
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Get Position by Title '{thePositionTitle}' failed.", e);
      }

      return position;
    }

    public XElement GetPositionById(string thePositionId)
    {
      XElement position;

      try
      {
        // A Position without an Id attribute makes the lambda throw NullReferenceException. That
        // exception is wrapped in the same way as the no-match and duplicate cases.
        position = myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Id")).Value == thePositionId)).Single();
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Get Position by Id '{thePositionId}' failed.", e);
      }

      return position;
    }

    public string GetPositionTitleById(string thePositionId)
    {
      string positionTitle;

      try
      {
        // A missing Title attribute on the matched position also ends in the GarbeLor below.
        positionTitle = this.myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Id")).Value == thePositionId)).Single().Attribute("Title").Value;
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Get position title by id '{thePositionId}' failed.", e);
      }

      return positionTitle;
    }

    public string GetPositionIdByTitle(string thePositionTitle)
    {
      string positionId;

      try
      {
        positionId = this.myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Title")).Value == thePositionTitle)).Single().Attribute("Id").Value;
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Get position id by title '{thePositionTitle}' failed.", e);
      }

      return positionId;
    }

    public XElement GetPositionByDiagnose(string thePositionDiagnose)
    {
      XElement position;

      try
      {
        // Diagnose values must also be unique among positions, or Single throws.
        position = myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Diagnose")).Value == thePositionDiagnose)).Single();
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Get Position by Diagnose '{thePositionDiagnose}' failed.", e);
      }

      return position;
    }

    public Size GetPositionSize(string thePositionTitle, string theQualificationId)
    {
      XElement size;
      Size figureSize;

      try
      {
        // GetPositionByTitle already throws GarbeLor. It is caught below and wrapped again, so the
        // inner exception can itself be a GarbeLor.
        size = GetPositionByTitle(thePositionTitle).Element("Drawings").Elements("Drawing").
          Where(aDrawing => aDrawing.Element("Qualifications").Elements("QualificationId").Where(aQualificationId => ((aQualificationId.Value) == theQualificationId)).Any()).
          Single().Element("Figure").Element("Size");
        // int.Parse accepts only whole numbers. Size X="640" Y="480" gives Size(640, 480), while
        // "640.5" throws FormatException, which is wrapped as well.
        figureSize = new Size(int.Parse(size.Attribute("X").Value), int.Parse(size.Attribute("Y").Value));
      }
      catch (Exception exception)
      {
        throw new GarbeLor($"Get Size of Position '{thePositionTitle}' -'{theQualificationId}' failed.", exception);
      }

      return figureSize;
    }

    public string GetPositionProcedureFileName(string thePositionTitle, string theQualificationId)
    {
      string procedureFileName = null;

      try
      {
        // Selects the position and drawing in the same way as GetPositionSize, but reads
        // Procedure/FileName instead of Figure/Size.
        procedureFileName = GetPositionByTitle(thePositionTitle).Element("Drawings").Elements("Drawing").
          Where(aDrawing => aDrawing.Element("Qualifications").Elements("QualificationId").Where(aQualificationId => ((aQualificationId.Value) == theQualificationId)).Any()).
          Single().Element("Procedure").Element("FileName").Value;
      }
      catch (Exception exception)
      {
        throw new GarbeLor($"Get Procedure File Name of Position '{thePositionTitle}' -'{theQualificationId}' failed.", exception);
      }

      return procedureFileName;
    }

    public bool IsPositionId(string thePositionId)
    {
      // Returns false for an unknown id instead of throwing. It reads the Id of every position, so
      // each Position needs that attribute.
      return PositionIds.Select(aId => aId.Value).Contains(thePositionId);
    }

    public bool IsPositionTitle(string thePositionTitle)
    {
      return PositionTitles.Select(aTitle => aTitle.Value).Contains(thePositionTitle);
    }

    public bool IsGenericPosition(string thePositionId)
    {
      int drawings;

      try
      {
        drawings = myData.Elements("Position").Where(aPosition => ((aPosition.Attribute("Id")).Value == thePositionId)).Single().Element("Drawings").Elements("Drawing").Count();
      }
      catch (Exception exception)
      {
        throw new GarbeLor($"Check if position with id '{thePositionId}' is generic (equal for EH, SSD, San, RD) failed.", exception);
      }

      // Only exactly one drawing counts as generic. Zero drawings and two or more both give false.
      return drawings == 1;
    }

    public void LoadData()
    {
      try
      {
        // If loading fails, the assignment does not happen and myData keeps its previous value.
        // The caller sees GarbeLor while the old data stays in use.
        myData = XElement.Load(myDataFilePath);
      }
      catch (Exception e)
      {
        throw new GarbeLor($"Load Positions data file '{myDataFilePath}' failed.", e);
      }
    }

    #endregion
  }
  /// <summary>
  /// Orders positions ascending by the integer in their Weighting child element.
  /// </summary>
  public class PositionWeightingComparer : IComparer<XElement>
  {
    public int Compare(XElement theElementA, XElement theElementB)
    {
      // A missing Weighting element throws NullReferenceException, and a non-integer value throws
      // FormatException. Neither is caught here.
      int weightA = int.Parse(theElementA.Element("Weighting").Value);
      int weightB = int.Parse(theElementB.Element("Weighting").Value);

      // Weights 3 and 7 give -1, so 3 sorts first. Equal weights give 0.
      if (weightA < weightB) return -1;
      else if (weightA > weightB) return 1;
      else return 0;
    }
  }

  /// <summary>
  /// Builds XAML as XElement trees in the base class's WpfNamespace, and reads drawing
  /// specifications through PositionProvider.Instance.
  /// </summary>
  class PositionXamlEngine : XamlEngine
  {
    #region attributes

    /// <summary>
    /// Written into every generated Canvas, so set it before calling GetDrawing or GetCanvas.
    /// </summary>
    string myBackground = "Transparent";

    #endregion

    #region accessor and mutator

    public string Background { get { return myBackground; } set { myBackground = value; } }

    #endregion

    #region public methods

    public XElement GetDrawing(string theTitle, string theQualificationId)
    {
      // The generated canvas is added as a child of the base class's DrawingContainer.
      XElement drawing = DrawingContainer;
      drawing.Add(TransformArtefact(PositionProvider.Instance.GetDrawingSpecification(theTitle, theQualificationId).Element("Figure")));

      return drawing;
    }

    public XElement GetDrawing(string theProcedureTitle)
    {
      XElement drawing = DrawingContainer;
      // Only this overload puts the procedure title on the container, as a Title attribute.
      drawing.Add(new XAttribute("Title", theProcedureTitle));
      drawing.Add(TransformArtefact(PositionProvider.Instance.GetDrawingSpecification(theProcedureTitle).Element("Figure")));

      return drawing;
    }

    /// <summary>
    /// Returns the bare Canvas, without a DrawingContainer around it.
    /// </summary>
    public XElement GetCanvas(string theTitle, string theQualificationId)
    {
      return TransformArtefact(PositionProvider.Instance.GetDrawingSpecification(theTitle, theQualificationId).Element("Figure"));
    }

    public XElement GetCanvas(string theProcedureTitle)
    {
      return TransformArtefact(PositionProvider.Instance.GetDrawingSpecification(theProcedureTitle).Element("Figure"));
    }

    #endregion

    #region private methods

    private XElement TransformArtefact(XElement theFigure)
    {
      // Children are added in this order, and a WPF Canvas draws later children above earlier
      // ones. Text therefore lies over equipment, and equipment over the patient. Patient is
      // required, while Equipment and Text are optional.
      XElement drawing = TransfromFigureContainer(theFigure);
      drawing.Add(TransformPatientArtefact(theFigure));
      if (theFigure.Element("Equipment") != null) drawing.Add(TransformEquipmentArtefact(theFigure));
      if (theFigure.Element("Text") != null) drawing.Add(TransformTextArtefact(theFigure));

      return drawing;
    }

    private XElement TransfromFigureContainer(XElement theFigure)
    {
      // Width and Height copy the Size X and Y strings unchanged. The canvas starts with an empty
      // Path child that comes before the artefacts.
      XElement container = new XElement(WpfNamespace + "Canvas",
                                        new XAttribute("Background", myBackground),
                                        new XAttribute("Width", theFigure.Element("Size").Attribute("X").Value),
                                        new XAttribute("Height", theFigure.Element("Size").Attribute("Y").Value),
                                        new XElement(WpfNamespace + "Path"));

      return container;
    }

    private XElement TransformPatientArtefact(XElement theFigure)
    {
      // new XAttribute(existing) copies both name and value, so Shift's X and Y become the
      // TranslateTransform's offsets. For example, Shift X="20" Y="-10" moves the path 20 right
      // and 10 up.
      XElement path = new XElement(WpfNamespace + "Path",
                                    new XAttribute("Stroke", "Black"),
                                    new XAttribute("StrokeThickness", "20"),
                                    new XAttribute("StrokeStartLineCap", "Round"),
                                    new XAttribute("StrokeEndLineCap", "Round"),
                                    new XAttribute("Fill", "Black"),
                                    new XElement(WpfNamespace + "Path.RenderTransform",
                                                 new XElement(WpfNamespace + "TranslateTransform",
                                                              new XAttribute(theFigure.Element("Shift").Attribute("X")),
                                                              new XAttribute(theFigure.Element("Shift").Attribute("Y"))
                                                              )
                                                 ),
                                    new XElement(WpfNamespace + "Path.Data",
                                                  GetGeometry(theFigure.Element("Patient"))
                                                  )
                                    );
      return path;
    }

    private XElement TransformEquipmentArtefact(XElement theFigure)
    {
      // Draws a thin red outline with no Fill, using the same Shift offset as the patient.
      XElement path = new XElement(WpfNamespace + "Path",
                                    new XAttribute("Stroke", "Red"),
                                    new XAttribute("StrokeThickness", "4"),
                                    new XAttribute("StrokeStartLineCap", "Round"),
                                    new XAttribute("StrokeEndLineCap", "Round"),
                                    new XElement(WpfNamespace + "Path.RenderTransform",
                                                 new XElement(WpfNamespace + "TranslateTransform",
                                                              new XAttribute(theFigure.Element("Shift").Attribute("X")),
                                                              new XAttribute(theFigure.Element("Shift").Attribute("Y"))
                                                              )
                                                 ),
                                    new XElement(WpfNamespace + "Path.Data",
                                                  GetGeometry(theFigure.Element("Equipment"))
                                                  )
                                    );
      return path;
    }

    private XElement TransformTextArtefact(XElement theFigure)
    {
      // The label is placed by the Text element's own X and Y, and Shift does not move it.
      XElement text = new XElement(WpfNamespace + "Label",
                                    new XAttribute("FontFamily", "Verdana"),
                                    new XAttribute("FontSize", "28"),
                                    new XAttribute("Canvas.Left", theFigure.Element("Text").Attribute("X").Value),
                                    new XAttribute("Canvas.Top", theFigure.Element("Text").Attribute("Y").Value),
                                    new XAttribute("Content", theFigure.Element("Text").Value)
                                    );
      return text;
    }

    private XElement GetGeometry(XElement theSymbols)
    {
      XElement geometry = new XElement(WpfNamespace + "GeometryGroup");

      // An empty symbol container yields an empty GeometryGroup.
      foreach (XElement symbol in theSymbols.Elements())
      {
        // Name.ToString() puts the namespace in braces for namespaced elements, so only
        // unqualified Ellipse and Line match. Any other name throws ArgumentOutOfRangeException,
        // not GarbeLor.
        switch (symbol.Name.ToString())
        {
          case "Ellipse": geometry.Add(GetEllipseGeometry(symbol)); break;
          case "Line": geometry.Add(GetLineGeometry(symbol)); break;
          default: throw new ArgumentOutOfRangeException($"Get XAML from unknwon symbol '{symbol.Name.ToString()}' failed.");
        }
      }

      return geometry;
    }

    private XElement GetEllipseGeometry(XElement theEllipse)
    {
      // Center X="100" Y="50" becomes "100,50", the point syntax that WPF parses.
      XElement geometry = new XElement(WpfNamespace + "EllipseGeometry",
                          new XAttribute("Center", $"{theEllipse.Element("Center").Attribute("X").Value},{theEllipse.Element("Center").Attribute("Y").Value}"),
                          new XAttribute("RadiusX", theEllipse.Element("Radius").Attribute("X").Value),
                          new XAttribute("RadiusY", theEllipse.Element("Radius").Attribute("Y").Value)
                          );
      return geometry;
    }

    private XElement GetLineGeometry(XElement theLine)
    {
      // X1=0 Y1=0 X2=10 Y2=20 gives StartPoint "0,0" and EndPoint "10,20".
      XElement geometry = new XElement(WpfNamespace + "LineGeometry",
                          new XAttribute("StartPoint", $"{theLine.Attribute("X1").Value},{theLine.Attribute("Y1").Value}"),
                          new XAttribute("EndPoint", $"{theLine.Attribute("X2").Value},{theLine.Attribute("Y2").Value}")
                          );
      return geometry;
    }

    #endregion
  }
}
