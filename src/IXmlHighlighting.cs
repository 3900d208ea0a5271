/*
 * Declares the hooks that turn an XML fragment into coloured output text: each GetColored method
 * receives the raw text of one token and returns it in coloured form.
 */
namespace TorneNex.SymeLix
{
    #region Xml Highlighting Interface

    /// <summary>
    /// The colouring that XmlDyer passes each token of an XML fragment through.
    /// </summary>
    public interface IXmlHighlighting
    {
        string GetColoredDeclaration( string theDeclaration );
        string GetColoredAttributeName( string theName );
        string GetColoredAttributeValue( string theValue );
        string GetColoredElementName( string theName );
        string GetColoredElementText( string theText );
        string GetColoredCDataSectionText( string theText );
        string GetColoredComment( string theComment );
        string GetColoredProcessingInstruction( string theProcessingInstruction );
        string GetColoredDelimiter( string theDelimiter );
        string GetColoredSpace( string theSpace );
        string GetColoredPrefix( string thePrefix );
        /// <summary>
        /// These members take no argument, so the text they return cannot depend on the token being
        /// written.
        /// </summary>
        string GetDocumentWrapperTop();
        string GetDocumentWrapperEnd();
        string GetElementWrapperTop();
        string GetElementWrapperEnd();
        string GetNewLine();
    }

    #endregion
}
