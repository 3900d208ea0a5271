/*
 * Creates one shared instance on first access, and that instance loads the acronyms XML file under
 * the application root. It then answers queries over its Acronym elements: "code - title" display
 * strings, the bare codes, and the display string or source path for one code. Load and lookup
 * failures are rethrown as GarbeLor wrapping the original exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class AcronymsProvider
  {
    /// <summary>
    /// If the constructor throws, myInstance stays null, so the next access tries to load the file
    /// again.
    /// </summary>
    public static AcronymsProvider Instance
    {
      get
      {
        if( myInstance == null ) myInstance = new AcronymsProvider();
        return myInstance;
      }
    }

    private AcronymsProvider()
    {
      LoadData();
    }

    public XElement AcronymsData
    {
      get { return myData; }
    }

    public static string AcronymsDataFilePath
    {
      get
      {
        return string.Format( @"{0}\Data\Documents\Overviews\Acronyms.xml",
          PathProvider.Instance.ApplicationRootDirectoryPath );
      }
    }

    /// <summary>
    /// An entry with code ABC and title X yields "ABC - X". ToList builds the list at the time of
    /// the call, and an Acronym missing either child element throws here.
    /// </summary>
    public IEnumerable<string> AcronymDisplayTitles
    {
      get
      {
        return myData.Descendants( "Acronym" ).Select
        (
          aAcronym => string.Format
          (
            "{0} - {1}",
            aAcronym.Element( "AcronymCode" ).Value,
            aAcronym.Element( "AcronymTitle" ).Value
          )
        ).ToList();
      }
    }

    public IEnumerable<string> AcronymCodes
    {
      get
      {
        return myData.Descendants( "Acronym" ).Select
        (
          aAcronym => aAcronym.Element( "AcronymCode" ).Value
        ).ToList();
      }
    }

    /// <summary>
    /// Returns the full "code - title" form, not the bare title. Single throws when no Acronym or
    /// more than one has the code, and the catch turns both cases into GarbeLor.
    /// </summary>
    public string GetAcronymTitle( string theAcronymCode )
    {
      string anAcronymDisplayTitle;
      try
      {
        anAcronymDisplayTitle = myData.Descendants( "Acronym" ).
          Where( aAcronym => aAcronym.Element( "AcronymCode" ).Value == theAcronymCode ).
          Select( aAcronym => string.Format( "{0} - {1}",
            aAcronym.Element( "AcronymCode" ).Value,
            aAcronym.Element( "AcronymTitle" ).Value ) ).
          Single();
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Get acronym file path from acronym code '{0}' failed.", theAcronymCode ),
          anException );
      }

      return anAcronymDisplayTitle;
    }

    /// <summary>
    /// Uses the same lookup as GetAcronymTitle but yields the SourceFilePath text. An entry without
    /// that element also ends in GarbeLor.
    /// </summary>
    public string GetAcronymSourceFilePath( string theAcronymCode )
    {
      string aSourceFilePath;
      try
      {
        aSourceFilePath = myData.Descendants( "Acronym" ).
          Where( aAcronym => aAcronym.Element( "AcronymCode" ).Value == theAcronymCode ).
          Select( aAcronym => aAcronym.Element( "SourceFilePath" ).Value ).
          Single();
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Get acronym file path from acronym code '{0}' failed.", theAcronymCode ),
          anException );
      }

      return aSourceFilePath;
    }

    /// <summary>
    /// Only the private constructor calls this, so the shared instance is stored only after the
    /// data has loaded.
    /// </summary>
    private void LoadData()
    {
      try
      {
        myData = XElement.Load( AcronymsDataFilePath );
      }
      catch( Exception anException )
      {
        throw new GarbeLor(
          string.Format( "Load acronyms data file '{0}' failed.", new FileInfo( AcronymsDataFilePath ) ),
          anException );
      }
    }


    private static AcronymsProvider myInstance;


    private XElement myData = null;
  }
}
