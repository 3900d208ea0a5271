/*
 * Produces plain XML text from the tokens without any coloring. Names, delimiters, spaces,
 * prefixes, comments and CDATA text pass through unchanged. Element text and attribute values are
 * escaped again, and double quotes in declarations and processing instructions become single
 * quotes. With empty wrappers and the platform newline between lines, the joined pieces are just
 * the XML as text.
 */
using System;

namespace TorneNex.SymeLix
{
    #region Xml Highlighting Class

    public class XmlXmlHighlighting : IXmlHighlighting
    {
        #region IXmlHighlighting Members

        public string GetColoredDeclaration( string theDeclaration )
        {
            // For example, encoding="utf-8" comes out as encoding='utf-8'.
            return ( theDeclaration.Replace( "\"", "'" ) );
        }


        public string GetColoredAttributeName( string theName )
        {
            return ( theName );
        }


        public string GetColoredAttributeValue( string theValue )
        {
            // The ampersand is replaced first so the ampersands that come in with "&lt;" and
            // "&gt;" are not escaped again.
            return ( theValue.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) );
        }


        public string GetColoredElementName( string theName )
        {
            return ( theName );
        }


        public string GetColoredElementText( string theText )
        {
            // Element text uses the same replacement order as attribute values. Quotes are left
            // alone.
            return ( theText.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) );
        }


        public string GetColoredCDataSectionText( string theText )
        {
            return ( theText );
        }


        public string GetColoredComment( string theComment )
        {
            return ( theComment );
        }


        public string GetColoredProcessingInstruction( string theProcessingInstruction )
        {
            return ( theProcessingInstruction.Replace( "\"", "'" ) );
        }


        public string GetColoredDelimiter( string theDelimiter )
        {
            return ( theDelimiter );
        }


        public string GetColoredSpace( string theSpace )
        {
            return ( theSpace );
        }


        public string GetColoredPrefix( string thePrefix )
        {
            return ( thePrefix );
        }


        public string GetDocumentWrapperTop()
        {
            return ( "" );
        }


        public string GetDocumentWrapperEnd()
        {
            return ( "" );
        }


        public string GetElementWrapperTop()
        {
            return ( "" );
        }


        public string GetElementWrapperEnd()
        {
            return ( "" );
        }


        public string GetNewLine()
        {
            // Lines are separated by the platform newline, which is a carriage return and line
            // feed on Windows.
            return ( Environment.NewLine );
        }

        #endregion
    }

    #endregion
}
