using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  /// <summary>
  /// Makes a book of the topics ticked in the documents tree. Each topic becomes one page topic of the
  /// document container, a Section named by the topic's UniformArtefactIdentifier, and its links are
  /// rewritten against the items of the tree. The XPS book is saved from this container. The website
  /// and eBook pages are written from its page topics, each to "&lt;UniformArtefactIdentifier&gt;.html",
  /// the name the rewritten links use.
  /// </summary>
  public class XamlBookCreator : XamlDocumentCreator
  {
    public XamlBookCreator( DataCreationController theController )
      : base( theController )
    {
    }

    #region Create...

    /// <summary>
    /// The book folder keeps the link pass's missing references (debug); the XPS file is written
    /// beside it as "&lt;folder&gt;.xps", where ReleaseObjectListProvider lists the XPS books.
    /// </summary>
    public bool CreateXpsBook( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath )
    {
      CreateXamlDirectory( theTargetDirectoryPath );

      return CreateProduct( theDocumentsTree, theArtefactUidManagerTree, theTargetDirectoryPath, "Create XPS Book", () => SaveAsXpsFile( theTargetDirectoryPath + ".xps" ) );
    }

    public bool CreateHtml4WebsitePages( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath )
    {
      CreateXhtmlDirectory( theTargetDirectoryPath );

      return CreateProduct( theDocumentsTree, theArtefactUidManagerTree, theTargetDirectoryPath, "Create HTML4 Website Pages", () =>
      {
        foreach( XElement aTopicData in GetTopicsData() )
          ProtocolPage( Html4WebsiteDocumentTransformer.GetHtml4WebsiteTopicFile( aTopicData, GetTopicFilePath( theTargetDirectoryPath, aTopicData ) ) );
      } );
    }

    public bool CreateHtml5WebsitePages( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath )
    {
      CreateXhtmlDirectory( theTargetDirectoryPath );

      return CreateProduct( theDocumentsTree, theArtefactUidManagerTree, theTargetDirectoryPath, "Create HTML5 Website Pages", () =>
      {
        ProtocolPage( Html5WebsiteDocumentTransformer.GetHtml5WebsiteIndexFile( myDocumentsTree, theTargetDirectoryPath + @"\index.html" ) );
        ProtocolPage( Html5WebsiteDocumentTransformer.GetHtml5WebsiteControlPanelDocumentsTextFile( myDocumentsTree, theTargetDirectoryPath + @"\ControlPanel.html" ) );
        foreach( XElement aTopicData in GetTopicsData() )
          ProtocolPage( Html5WebsiteDocumentTransformer.GetHtml5WebsiteTopicFile( aTopicData, GetTopicFilePath( theTargetDirectoryPath, aTopicData ) ) );
      } );
    }

    /// <summary>
    /// Writes one chapter page for each chapter of the tree that has ticked topics, titled by
    /// GetChapterTitle with the chapter's place in the tree, and then the topic pages.
    /// </summary>
    public bool CreateEBookPages( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath )
    {
      CreateXhtmlDirectory( theTargetDirectoryPath );

      return CreateProduct( theDocumentsTree, theArtefactUidManagerTree, theTargetDirectoryPath, "Create EBook Pages", () =>
      {
        IList<XElement> aChapters = myDocumentsTree.Elements( "Chapter" ).ToList();
        for( int aChapterCounter = 0; aChapterCounter < aChapters.Count; aChapterCounter++ )
        {
          if( !mySelectedTopics.Any( aTopic => aTopic.Ancestors( "Chapter" ).Contains( aChapters[ aChapterCounter ] ) ) ) continue;

          XElement aChapterData = new XElement( aChapters[ aChapterCounter ] );
          aChapterData.Add( new XAttribute( "ChapterTitle", GetChapterTitle( ( aChapterCounter + 1 ).ToString(), aChapterData.Attribute( "DisplayTitle" ).Value ) ) );
          ProtocolPage( EBookDocumentTransformer.GetEBookChapterXhtmlFile( aChapterData, string.Format( @"{0}\Chapter-{1:00}.html", theTargetDirectoryPath, aChapterCounter + 1 ) ) );
        }
        foreach( XElement aTopicData in GetTopicsData() )
          ProtocolPage( EBookDocumentTransformer.GetEBookTopicXhtmlFile( aTopicData, GetTopicFilePath( theTargetDirectoryPath, aTopicData ) ) );
      } );
    }

    #endregion Create...

    #region Book

    /// <summary>
    /// The container gets a page topic for each ticked topic (Topic[@IsSelected='True']), made of
    /// the blocks of the topic's document; then the links are rewritten against every item of the
    /// tree with a UniformDocumentIdentifier.
    /// </summary>
    private bool CreateBook( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath )
    {
      ProtocolTaskStart( "Create XAML Book" );

      try
      {
        // The screen tree has the ticks, the artefact UID manager tree (the same tree) the
        // UniformArtefactIdentifiers: the book's copy of the tree gets both.
        myDocumentsTree = XElement.Load( new XmlNodeReader( theDocumentsTree ) );
        foreach( var anItem in myDocumentsTree.Descendants().Zip( XElement.Load( new XmlNodeReader( theArtefactUidManagerTree ) ).Descendants(), ( aItem, aUidItem ) => new { aItem, aUidItem } ) )
          anItem.aItem.SetAttributeValue( "UniformArtefactIdentifier", ( string )anItem.aUidItem.Attribute( "UniformArtefactIdentifier" ) );

        mySelectedTopics = myDocumentsTree.Descendants( "Topic" ).Where( aTopic => ( string )aTopic.Attribute( "IsSelected" ) == "True" ).ToList();
        ProtocolMajorAction( "- " + mySelectedTopics.Count.ToString() + "'D selected topics found" );

        myBook = CreateDocumentContainer();
        for( int aTopicCounter = 0; aTopicCounter < mySelectedTopics.Count && !IsWorkerCancelled; aTopicCounter++ )
        {
          Controller.Worker.ReportProgress( -1,
            "[" + ( aTopicCounter + 1 ).ToString() + "/" + mySelectedTopics.Count.ToString() + "] " +
            "add topic " + mySelectedTopics[ aTopicCounter ].Attribute( "DisplayTitle" ).Value );

          myPageTopics.Add( GetBookPageTopic( mySelectedTopics[ aTopicCounter ] ) );
          myBook.Element( XamlEngine.WpfNamespace + "Section" ).Add( myPageTopics.Last() );
        }
      }
      catch( Exception anException )
      {
        ProtocolMajorAction( "- create XAML book failed:" + ConcatenateExceptionMessages( anException ) );
        Controller.WorkerEventArguments.Cancel = true;
      }

      ProtocolTaskStop( "Create XAML Book" );

      if( Controller.WorkerEventArguments.Cancel ) return false;

      XmlDocument anItems = new XmlDocument();
      anItems.Load( myDocumentsTree.CreateReader() );

      return new ProductDataLinkCreator( Controller ).Create( myBook, anItems.SelectNodes( "//*[@UniformDocumentIdentifier]" ), theTargetDirectoryPath );
    }

    private XElement GetBookPageTopic( XElement theTopic )
    {
      ProtocolNormalAction( "- add topic '" + theTopic.Attribute( "UniformDocumentIdentifier" ).Value + "'" );

      // The topic's FlowDocument gives its blocks, not its property elements (FlowDocument.Resources):
      // the container holds the styles. Some documents are made through WPF elements (an XML tree's
      // TextBlocks), which need an STA thread: the document is got on its own one, as ImageFactory renders.
      XElement aTopicDocument = null;
      Exception aTopicException = null;
      Thread aThread = new Thread( () =>
      {
        try { aTopicDocument = DocumentServer.GetDocument( theTopic.Attribute( "UniformDocumentIdentifier" ).Value ); }
        catch( Exception anException ) { aTopicException = anException; }
      } );
      aThread.SetApartmentState( ApartmentState.STA );
      aThread.Start();
      aThread.Join();
      if( aTopicException != null ) throw aTopicException;

      return GetNewPageTopic( new XElement( XamlEngine.WpfNamespace + "Section",
        new XAttribute( XamlEngine.XNamespace + "Name", theTopic.Attribute( "UniformArtefactIdentifier" ).Value ),
        aTopicDocument.Elements().Where( aTag => !aTag.Name.LocalName.Contains( "." ) ) ) );
    }

    /// <summary>
    /// A topic's page data: the tree's Topic with its attributes and a copy of its linked page topic.
    /// </summary>
    private IEnumerable<XElement> GetTopicsData()
    {
      return mySelectedTopics.Zip( myPageTopics, ( aTopic, aPageTopic ) => new XElement( "Topic", aTopic.Attributes(), aPageTopic ) );
    }

    #endregion Book

    #region Products

    /// <summary>
    /// The book first, then the product from it.
    /// </summary>
    private bool CreateProduct( XmlDocument theDocumentsTree, XmlNode theArtefactUidManagerTree, string theTargetDirectoryPath, string theTaskTitle, Action theCreateProduct )
    {
      if( !CreateBook( theDocumentsTree, theArtefactUidManagerTree, theTargetDirectoryPath ) ) return false;

      ProtocolTaskStart( theTaskTitle );

      try
      {
        theCreateProduct();
      }
      catch( Exception anException )
      {
        ProtocolMajorAction( "- " + theTaskTitle.ToLower() + " failed:" + ConcatenateExceptionMessages( anException ) );
        Controller.WorkerEventArguments.Cancel = true;
      }

      ProtocolTaskStop( theTaskTitle );

      return !Controller.WorkerEventArguments.Cancel;
    }

    private string GetTopicFilePath( string theTargetDirectoryPath, XElement theTopicData )
    {
      return theTargetDirectoryPath + @"\" + theTopicData.Attribute( "UniformArtefactIdentifier" ).Value + ".html";
    }

    private void ProtocolPage( string theFilePath )
    {
      ProtocolNormalAction( "- write page '" + theFilePath + "'" );
    }

    /// <summary>
    /// The FlowDocument and its pages are WPF objects: they are made and written on the
    /// application's (STA) thread, not on the worker's.
    /// </summary>
    private void SaveAsXpsFile( string theXpsFilePath )
    {
      ProtocolMajorAction( "- save XPS book file '" + theXpsFilePath + "'" );

      Application.Current.Dispatcher.Invoke( () =>
        FlowDocumentServer.SaveAsXpsFile( ( FlowDocument )XamlReader.Parse( myBook.ToString() ), theXpsFilePath ) );
    }

    #endregion Products

    private XElement myDocumentsTree = null;
    private IList<XElement> mySelectedTopics = null;
    private IList<XElement> myPageTopics = new List<XElement>();
    private XElement myBook = null;
  }
}
