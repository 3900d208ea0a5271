/*
 * Indexes every node of the artefact tree that carries a UniformArtefactIdentifier attribute by
 * its uniform document identifier. It then turns an identifier into a TextIdentifier element
 * describing the document. Indexed identifiers are copied from their entry, with a Title taken
 * from a section identifier or read from the document itself. Unknown identifiers are split around
 * " - " into a level and a title and described from those parts alone. The index is built once, in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class ArtefactUidManagerDictionary
  {
    public ArtefactUidManagerDictionary()
    {
      Dictionary = CreateSelectorDictionary();
    }

    public Dictionary<string, XElement> Dictionary { get; private set; } = null;

    /// <summary>
    /// TryGetValue leaves the out value null when the key is missing, which selects the fallback
    /// that parses the string. A null argument makes TryGetValue throw.
    /// </summary>
    public XElement GetDocumentIdentifier( string theUniformDocumentIdentifier )
    {
      XElement aDocumentIdentifier;
      Dictionary.TryGetValue( theUniformDocumentIdentifier, out aDocumentIdentifier );
      if( aDocumentIdentifier != null ) return GetDocumentImportSpecificationBySpecifiedUniformDocumentIdentifier( aDocumentIdentifier );
      else return GetDocumentImportSpecificationByVirtuellUniformDocumentIdentifier( theUniformDocumentIdentifier );
    }

    private Dictionary<string, XElement> CreateSelectorDictionary()
    {
      Dictionary<string, XElement> aDictionary = new Dictionary<string, XElement>();

      // The XPath selects every element at any depth that has the attribute. Each entry records
      // the artefact id, the element name as document level, the display title and an identifier
      // that always exists.
      foreach( XmlNode aNode in DocumentsTreeProvider.ArtefactUidManagerTree.SelectNodes( @"//*[@UniformArtefactIdentifier]" ) )
      {
        XElement anEntry = new XElement( "TextIdentifier" );
        anEntry.Add( new XAttribute( "UniformArtefactIdentifier", aNode.Attributes[ "UniformArtefactIdentifier" ].Value ) );
        anEntry.Add( new XAttribute( "DocumentLevel", aNode.Name ) );
        anEntry.Add( new XAttribute( "DisplayTitle", aNode.Attributes[ "DisplayTitle" ].Value ) );
        anEntry.Add( new XAttribute( "UniformDocumentIdentifier", ForceUniformDocumentIdentifier( aNode ) ) );

        // The indexer is used rather than Add, so when two nodes give the same identifier, the
        // later node in document order replaces the earlier one instead of throwing.
        aDictionary[ anEntry.Attribute( "UniformDocumentIdentifier" ).Value ] = anEntry;
      }

      return aDictionary;
    }

    /// <summary>
    /// Uses the node's own UniformDocumentIdentifier attribute if present. Otherwise it builds
    /// "Name - DisplayTitle", so a Section node titled Foo gives "Section - Foo", the same shape
    /// the fallback parser splits.
    /// </summary>
    private string ForceUniformDocumentIdentifier( XmlNode theNode )
    {
      if( theNode.Attributes[ "UniformDocumentIdentifier" ] != null ) return theNode.Attributes[ "UniformDocumentIdentifier" ].Value;
      else return string.Format( "{0} - {1}", theNode.Name, theNode.Attributes[ "DisplayTitle" ].Value );
    }

    /// <summary>
    /// Copies the indexed attributes into a new element and adds a Title, which for non-section
    /// identifiers means loading the document.
    /// </summary>
    private XElement GetDocumentImportSpecificationBySpecifiedUniformDocumentIdentifier( XElement theSelectorDictionaryDocumentIdentifier )
    {
      XElement aDocumentIdentifier = new XElement( "TextIdentifier" );
      aDocumentIdentifier.Add( new XAttribute( "UniformArtefactIdentifier", theSelectorDictionaryDocumentIdentifier.Attribute( "UniformArtefactIdentifier" ).Value ) );
      aDocumentIdentifier.Add( new XAttribute( "DocumentLevel", theSelectorDictionaryDocumentIdentifier.Attribute( "DocumentLevel" ).Value ) );
      aDocumentIdentifier.Add( new XAttribute( "Title", GetDocumentTitle( theSelectorDictionaryDocumentIdentifier.Attribute( "UniformDocumentIdentifier" ).Value ) ) );
      aDocumentIdentifier.Add( new XAttribute( "DisplayTitle", theSelectorDictionaryDocumentIdentifier.Attribute( "DisplayTitle" ).Value ) );
      aDocumentIdentifier.Add( new XAttribute( "UniformDocumentIdentifier", theSelectorDictionaryDocumentIdentifier.Attribute( "UniformDocumentIdentifier" ).Value ) );

      return aDocumentIdentifier;
    }

    /// <summary>
    /// "Section - Foo" gives level "Section", with "Foo" used as both Title and DisplayTitle.
    /// Without the separator the array has one item and index 1 throws. Text after a second
    /// separator is dropped.
    /// </summary>
    private XElement GetDocumentImportSpecificationByVirtuellUniformDocumentIdentifier( string theUniformDocumentIdentifier )
    {
      string[] aTitleArray = theUniformDocumentIdentifier.Split( new string[] { " - " }, StringSplitOptions.None );

      XElement aDocumentIdentifier = new XElement( "TextIdentifier" );
      aDocumentIdentifier.Add( new XAttribute( "UniformArtefactIdentifier", TextIdentifierProvider.CreateUniformArtefactIdentifier( aTitleArray[ 0 ] ) ) );
      aDocumentIdentifier.Add( new XAttribute( "DocumentLevel", aTitleArray[ 0 ] ) );
      aDocumentIdentifier.Add( new XAttribute( "Title", aTitleArray[ 1 ] ) );
      aDocumentIdentifier.Add( new XAttribute( "DisplayTitle", aTitleArray[ 1 ] ) );
      aDocumentIdentifier.Add( new XAttribute( "UniformDocumentIdentifier", theUniformDocumentIdentifier ) );

      return aDocumentIdentifier;
    }

    /// <summary>
    /// Section identifiers carry their title after the prefix, so no document load is needed. Every
    /// other identifier loads its document.
    /// </summary>
    private string GetDocumentTitle( string theUniformDocumentIdentifier )
    {
      if( theUniformDocumentIdentifier.StartsWith( "Section - " ) ) return GetDocumentTitleFromUniformDocumentIdentifier( theUniformDocumentIdentifier );
      else return GetDocumentTitleFromXhtmlFile( theUniformDocumentIdentifier );
    }

    /// <summary>
    /// Takes the first Paragraph whose Style contains HeadLine1 and returns the text of its first
    /// Span. First throws when no such paragraph exists.
    /// </summary>
    private string GetDocumentTitleFromXhtmlFile( string theUniformDocumentIdentifier )
    {
      XElement aDocument = DocumentServer.GetDocument( theUniformDocumentIdentifier );
      string aTitle = aDocument.Descendants( XamlEngine.WpfNamespace + "Paragraph" ).
        Where( aParagraph => aParagraph.Attribute( "Style" ) != null && aParagraph.Attribute( "Style" ).Value.Contains( "HeadLine1" ) ).
        First().Element( XamlEngine.WpfNamespace + "Span" ).Value;

      // Replace changes every occurrence of "Fallbeispiel: ", not only the leading one checked by
      // StartsWith.
      if( aTitle.StartsWith( "Fallbeispiel: " ) ) aTitle = aTitle.Replace( "Fallbeispiel: ", "Datenblatt: " );

      return aTitle;
    }

    private string GetDocumentTitleFromUniformDocumentIdentifier( string theUniformDocumentIdentifier )
    {
      // Removes every occurrence of the prefix, so "Section - Foo" becomes "Foo".
      return theUniformDocumentIdentifier.Replace( "Section - ", "" );
    }
  }
}
