/*
 * Builds WPF FlowDocument XAML. A container is loaded from a template, and its resources are
 * filled with Style elements from an XSLT file, whose xsl:attribute children for BasedOn and
 * TargetType become real attributes. Derived creators use the protected helpers to load raw XAML,
 * force page breaks before topics, and remove listed Sections by x:Name. Removal reports progress
 * through the controller's worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
  public class XamlDocumentCreator : DocumentsDataCreator
  {
    public XamlDocumentCreator( DataCreationController theController )
      : base( theController )
    {
    }

    /// <summary>
    /// The controller is null here; CreateDocumentContainer and the style helpers do not use it.
    /// </summary>
    public static XElement GetDocumentContainer()
    {
      return new XamlDocumentCreator( null ).
        CreateDocumentContainer();
    }

    protected XElement CreateDocumentContainer()
    {
      // The template path is relative to the current directory. The template must have a
      // FlowDocument.Resources child in the WPF namespace to receive the styles.
      XElement aContainer = XElement.Load( @"Data\Documents\Templates\DocumentTemplate.xaml" );
      AddStyles( aContainer.Element( XamlEngine.WpfNamespace + "FlowDocument.Resources" ) );

      return aContainer;
    }

    protected XElement GetNewPageTopic( XElement theTopic )
    {
      // Changes the given element in place and returns it. Adding the attribute throws if the
      // topic already has BreakPageBefore.
      theTopic.Add( new XAttribute( "BreakPageBefore", "True" ) );
      return theTopic;
    }

    protected XElement LoadRawDataXamlDocument( string theRawDataXamlDocumentFilePath )
    {
      ProtocolMajorAction( "- load raw data XAML document '" + theRawDataXamlDocumentFilePath + "'" );

      return XElement.Load( theRawDataXamlDocumentFilePath );
    }

    protected void RemoveNonBookArtefacts(
      XElement theXamlDocument, string theArtefactClass, IList<string> theArtefactIdentifiers ) 
    {
      // Collects all matches before removing any, so each lookup sees the unchanged document. The
      // total shown in each progress line comes from this list, for example "[2/5] remove topic
      // Foo".
      IList<XElement> aNonBookArtefacts = GetNonBookArtefacts( theXamlDocument, theArtefactIdentifiers );
      ProtocolMajorAction( "- remove " + aNonBookArtefacts.Count().ToString() + "'D " + theArtefactClass + " tags" );

      for( int aArtefactTagCounter = 0; aArtefactTagCounter < aNonBookArtefacts.Count(); aArtefactTagCounter++ )
      {
        Controller.Worker.ReportProgress( -1,
          "[" + ( aArtefactTagCounter + 1 ).ToString() +
          "/" + aNonBookArtefacts.Count().ToString() + "] " +
          "remove " + theArtefactClass + " " +
          aNonBookArtefacts[ aArtefactTagCounter ].Attribute( XamlEngine.XNamespace + "Name" ).Value );

        aNonBookArtefacts[ aArtefactTagCounter ].Remove();
      }
    }

    /// <summary>
    /// Looks for each identifier among the Section children of the document's first Section,
    /// matched by x:Name. Identifiers with no match are skipped, two sections with the same name
    /// make SingleOrDefault throw, and a section lacking x:Name throws NullReferenceException.
    /// </summary>
    protected IList<XElement> GetNonBookArtefacts(
      XElement theXamlDocument, IList<string> theArtefactIdentifiers )
    {
      IList<XElement> aNonBookArtefacts = new List<XElement>();

      XElement aSectionTag;

      foreach( string aTopicIdentifier in theArtefactIdentifiers )
      {
        aSectionTag = theXamlDocument.
          Element( XamlEngine.WpfNamespace + "Section" ).
          Elements( XamlEngine.WpfNamespace + "Section" ).
          Where( aTag => aTag.Attribute( XamlEngine.XNamespace + "Name" ).Value == aTopicIdentifier ).
          SingleOrDefault();

        if( aSectionTag != null ) aNonBookArtefacts.Add( aSectionTag );
      }

      return aNonBookArtefacts;
    }

    private void AddStyles( XElement theResources )
    {
      string anXsltFilePath = @"Data\Xslt\Styles-Xaml.xslt";

      try
      {
        XElement anXsltData = XElement.Load( anXsltFilePath );
        // Takes WPF-namespace Style elements at any depth. Each is reformatted in place, and then
        // Add copies it into the resources because it still belongs to the XSLT tree.
        foreach( XElement aStyle in anXsltData.Descendants( XamlEngine.WpfNamespace + "Style" ) )
        {
          theResources.Add( ReformateStyle( aStyle ) );
        }
      }
      catch( Exception anException )
      {
        string anExceptionMessage = string.Format
        (
          "Add Styles from file '{0}' to XAML resource tag '{1}' failed.",
          anXsltFilePath,
          theResources.Name
        );

        throw new GarbeLor( anExceptionMessage, anException );
      }
    }

    private XElement ReformateStyle( XElement theStyle )
    {
      HandleBasedOnAttribute( theStyle );
      HandleTargetTypeAttribute( theStyle );

      return theStyle;
    }

    /// <summary>
    /// Runs only when an xsl:attribute named BasedOn exists. Its text becomes a BasedOn attribute
    /// and the child is removed. Two such children make Single throw.
    /// </summary>
    private void HandleBasedOnAttribute( XElement theStyle )
    {
      if( theStyle.Elements( myXsltNamespace + "attribute" ).
        Where( aAttribute => aAttribute.Attribute( "name" ).Value == "BasedOn" ).
        Count() > 0 )
      {
        XElement aBasedOnAttribute = theStyle.Elements( myXsltNamespace + "attribute" ).
          Where( aAttribute => aAttribute.Attribute( "name" ).Value == "BasedOn" ).Single();

        theStyle.Add( new XAttribute( "BasedOn", aBasedOnAttribute.Value ) );
        aBasedOnAttribute.Remove();
      }
    }

    /// <summary>
    /// TargetType is required, unlike BasedOn. Single throws when a style has none or several, and
    /// AddStyles rewraps that as GarbeLor.
    /// </summary>
    private void HandleTargetTypeAttribute( XElement theStyle )
    {
      XElement aTargetTypeAttribute = theStyle.Elements( myXsltNamespace + "attribute" ).
          Where( aAttribute => aAttribute.Attribute( "name" ).Value == "TargetType" ).Single();

      theStyle.Add( new XAttribute( "TargetType", aTargetTypeAttribute.Value ) );
      aTargetTypeAttribute.Remove();
    }

    /// <summary>
    /// The standard XSLT namespace, used to find the xsl:attribute children inside each style.
    /// </summary>
    private XNamespace myXsltNamespace = ( XNamespace )"http://www.w3.org/1999/XSL/Transform";
  }
}
