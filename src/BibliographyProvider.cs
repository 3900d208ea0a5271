/*
 * Creates one shared instance on first access, and that instance loads the bibliography XML. It
 * adds a CoverImageFullPath to each Reference that names a cover image. It then answers lookups by
 * display title or ISBN, and load or lookup failures are rethrown wrapped in GarbeLor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class BibliographyProvider
  {
    public static BibliographyProvider Instance
    {
      get
      {
        if( myInstance == null ) myInstance = new BibliographyProvider();
        return myInstance;
      }
    }

    private BibliographyProvider()
    {
      LoadData();
    }

    public XElement BibliographyData
    {
      get { return myData; }
    }

    /// <summary>
    /// Unlike the lookup methods, these sequences use Descendants, so nested Reference elements
    /// count too. They are lazy and are evaluated afresh on each enumeration.
    /// </summary>
    public IEnumerable<XAttribute> ReferenceTitles
    {
      get
      {
        return myData.Descendants( "Reference" ).Select
        (
          aReference => aReference.Attribute( "DisplayTitle" )
        );
      }
    }

    public IEnumerable<XAttribute> ReferenceIsdns
    {
      get
      {
        return myData.Descendants( "Reference" ).Select
        (
          aReference => aReference.Attribute( "Isbn" ) != null ? aReference.Attribute( "Isbn" ) : new XAttribute( "Isbn", "-" )
        );
      }
    }

    /// <summary>
    /// Searches only direct children. Single throws on zero or several matching titles, and a
    /// Reference without DisplayTitle also throws; all of these are rewrapped.
    /// </summary>
    public XElement GetReference( string theTitle )
    {
      XElement aReference;
      try
      {
        aReference = myData.Elements( "Reference" ).
          Where( aItem => aItem.Attribute( "DisplayTitle" ).Value == theTitle ).
          Single();
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Get bibliography reference data from title '{0}' failed.", theTitle ),
          anException );
      }

      return aReference;
    }

    public string GetTitle( string theIsbn )
    {
      string aTitle;
      try
      {
        // The null check skips References without an Isbn instead of throwing on them. Zero or
        // several matches still make Single throw.
        aTitle = myData.Elements( "Reference" ).
          Where( aItem => aItem.Attribute( "Isbn" ) != null &&  aItem.Attribute( "Isbn" ).Value == theIsbn ).
          Single().Attribute( "DisplayTitle" ).Value;
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Get bibliography title from ISBN '{0}' failed.", theIsbn ),
          anException );
      }

      return aTitle;
    }

    private void LoadData()
    {
      try
      {
        // myDataFilePath is relative and resolves against the current directory, while cover paths
        // are built from the images root.
        myData = XElement.Load( myDataFilePath );
        UpdateCoverImageInformation();
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Load Bibliography data file '{0}' failed.", myDataFilePath ),
          anException );
      }
    }

    private void UpdateCoverImageInformation()
    {
      foreach( XElement aReference in myData.Elements( "Reference" ) )
      {
        if( aReference.Attribute( "CoverImageName" ) != null )
        {
          // CoverImageName "x" gives "<images root>\Data\Bibliography\Images\x.png". The attribute
          // is added only in memory, and the file is left unchanged.
          aReference.Add( new XAttribute(
            "CoverImageFullPath",
            string.Format(
              @"{0}\Data\Bibliography\Images\{1}.png",
              PathProvider.Instance.ImagesRootDirectoryPath,
              aReference.Attribute( "CoverImageName" ).Value ) ) );
        }
      }
    }

    private static BibliographyProvider myInstance;


    private XElement myData = null;

    private readonly string myDataFilePath = @"Data\Bibliography\Bibliography.xml";
  }
}
