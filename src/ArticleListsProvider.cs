/*
 * Loads every ArticleList--*.xml file in the ReleaseManager ArticleLists folder under the
 * application root. It stamps each list's MetaData with its file path and name and returns the
 * lists sorted by DisplayTitle. Every read of ArticleListsList rescans the folder.
 * NewArticleListFilePath yields a GUID-named path in that folder that matches the scan pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public static class ArticleListsProvider
  {
    public static IList<XElement> ArticleListsList { get { return GetArticleListsList(); } }

    public static string NewArticleListFilePath { get { return DataRootDirectoryPath + @"\ArticleList--" + System.Guid.NewGuid().ToString() + ".xml"; } }

    private static IList<XElement> GetArticleListsList()
    {
      XElement aArticleListsData;
      IList<XElement> aArticleListsList;

      try
      {
        aArticleListsData = new XElement( "ArticleLists" );
        // Only the top directory is searched. A failure in any one file aborts the whole scan,
        // with a GarbeLor wrapping the per-file GarbeLor.
        foreach( string aPath in Directory.GetFiles( DataRootDirectoryPath, @"ArticleList--*.xml", SearchOption.TopDirectoryOnly ) )
        {
          aArticleListsData.Add( GetArticleListSpecification( aPath ) );
        }

        // A list without MetaData or DisplayTitle throws during sorting, and that error is also
        // rewrapped.
        aArticleListsList = aArticleListsData.Elements( "ArticleList" ).
          OrderBy( aList => aList.Element( "MetaData" ).Element( "DisplayTitle" ).Value ).
          ToList();
      }
      catch( Exception anException )
      {
        throw new GarbeLor( @"Load article lists list from XML files '" + DataRootDirectoryPath + @"\ArticleList--*.xml' failed.", anException );
      }

      return aArticleListsList;
    }

    private static XElement GetArticleListSpecification( string theFilePath )
    {
      try
      {
        FileInfo aFilePath = new FileInfo( theFilePath );
        XElement aListSpecification = XElement.Load( aFilePath.FullName );

        // Each AddFirst inserts at the front, so FilePath ends up before FileName.
        aListSpecification.Element( "MetaData" ).AddFirst( new XElement( "FileName", aFilePath.Name ) );
        aListSpecification.Element( "MetaData" ).AddFirst( new XElement( "FilePath", aFilePath.FullName ) );

        return aListSpecification; 
      }
      catch( Exception anException )
      {
        throw new GarbeLor( "Get article list specification from XML files '" + theFilePath + "' failed.", anException );
      }
    }

    /// <summary>
    /// Computed once when the type is initialised. FullName turns the combined path into an
    /// absolute one.
    /// </summary>
    private static string DataRootDirectoryPath { get; set; } = new DirectoryInfo( PathProvider.Instance.ApplicationRootDirectoryPath + @"\ReleaseManager\ArticleLists" ).FullName;
  }
}
