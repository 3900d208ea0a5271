/*
 * Turns each kind of XML token into an HTML span whose class picks a color from the stylesheet
 * that GetDocumentWrapperTop writes. The output forms a complete page only when the tokens sit
 * between GetDocumentWrapperTop and GetDocumentWrapperEnd. Each GetNewLine closes the current
 * paragraph and opens a new one, so every source line becomes its own paragraph. Spaces in text,
 * comments, spaces and prefixes become non-breaking spaces, so indentation survives the browser
 * collapsing whitespace.
 */
using System;
using System.IO;

namespace TorneNex.SymeLix
{
    #region Html Highlighting Class

    public class XmlHtmlHighlighting : IXmlHighlighting
    {
        #region IXmlHighlighting Members

        public string GetColoredDeclaration( string theDeclaration )
        {
            // Double quotes become single quotes and the angle brackets become entities so the
            // declaration shows as text. For example, version="1.0" comes out as version='1.0'.
            return string.Format( "<span class='Declaration'>{0}</span>", theDeclaration.Replace( "\"", "'" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) );
        }


        public string GetColoredAttributeName( string theName )
        {
            // The name is inserted without escaping. Its span class must match the AttributeName
            // rule in the stylesheet.
            return string.Format( "<span class='AttributeName'>{0}</span>", theName );
        }


        public string GetColoredAttributeValue( string theValue )
        {
            return string.Format( "<span class='AttributeValue'>{0}</span>", theValue.Replace( "&", "&amp;amp;" ).Replace( "<", "&amp;lt;" ).Replace( ">", "&amp;gt;" ).Replace( " ", "&#xA0;" ) );
        }


        public string GetColoredElementName( string theName )
        {
            return string.Format( "<span class='ElementName'>{0}</span>", theName );
        }


        public string GetColoredElementText( string theText )
        {
            return string.Format( "<span class='ElementText'>{0}</span>", theText.Replace( "&", "&amp;amp;" ).Replace( "<", "&amp;lt;" ).Replace( ">", "&amp;gt;" ).Replace( " ", "&#xA0;" ) );
        }


        public string GetColoredCDataSectionText( string theText )
        {
            // The ampersand is replaced first so the entities added after it are not escaped
            // again. Quotes and apostrophes are also turned into entities here, which the
            // attribute value and element text methods do not do.
            return string.Format( "<span class='CDataSectionText'>{0}</span>", theText.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ).Replace( "\"", "&quot;" ).Replace( "'", "&apos;" ).Replace( " ", "&#xA0;" ) );
        }


        public string GetColoredComment( string theComment )
        {
            // Comments get the same escaping as CDATA text, so a comment containing a < b shows
            // that text literally.
            return string.Format( "<span class='Comment'>{0}</span>", theComment.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ).Replace( "\"", "&quot;" ).Replace( "'", "&apos;" ).Replace( " ", "&#xA0;" ) );
        }


        public string GetColoredProcessingInstruction( string theProcessingInstruction )
        {
            return string.Format( "<span class='ProcessingInstruction'>{0}</span>", theProcessingInstruction.Replace( "\"", "'" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) );
        }


        public string GetColoredDelimiter( string theDelimiter )
        {
            // Delimiters only need their angle brackets escaped. Their other characters pass
            // through unchanged.
            return string.Format( "<span class='Delimiter'>{0}</span>", theDelimiter.Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) );
        }


        public string GetColoredSpace( string theSpace )
        {
            // Only the space character is replaced; tabs and other whitespace pass through as they
            // are.
            return string.Format( "<span>{0}</span>", theSpace.Replace( " ", "&#xA0;" ) );
        }


        public string GetColoredPrefix( string thePrefix )
        {
            return string.Format( "<span>{0}</span>", thePrefix.Replace( " ", "&#xA0;" ) );
        }


        /// <summary>
        /// Writes the page head with one CSS class per token kind. These class names must match the
        /// span classes used by the token methods. The paragraph left open at the end is closed by
        /// GetNewLine or GetDocumentWrapperEnd.
        /// </summary>
        public string GetDocumentWrapperTop()
        {
            StringWriter aCode = new StringWriter();

            aCode.WriteLine( "<html>" );
            aCode.WriteLine( "  <head>" );
            aCode.WriteLine( "    <style type='text/css'>" );
            aCode.WriteLine( "    body {background-color: White; font-family: Consolas, Courier New; font-size: 12;}" );
            aCode.WriteLine( "    p {margin: 0,0,0,0; padding: 0,0,0,0;}" );
            aCode.WriteLine( "    .Declaration {color: SlateGray; font-weight: bold;}" );
            aCode.WriteLine( "    .ProcessingInstruction {color: SlateGray;}" );
            aCode.WriteLine( "    .Comment {color: Green;}" );
            aCode.WriteLine( "    .Delimiter {color: Blue;}" );
            aCode.WriteLine( "    .AttributeName {color: Brown;}" );
            aCode.WriteLine( "    .AttributeValue {color: Black; font-weight: bold;}" );
            aCode.WriteLine( "    .ElementName {color: Brown;}" );
            aCode.WriteLine( "    .ElementText {color: Black; font-weight: bold;}" );
            aCode.WriteLine( "    .CDataSectionText {color: Black; font-weight: bold;}" );
            aCode.WriteLine( "    </style>" );
            aCode.WriteLine( "  </head>" );
            aCode.WriteLine( "  <body>" );
            aCode.WriteLine( "    <p>" );

            return aCode.ToString();
        }


        public string GetDocumentWrapperEnd()
        {
            StringWriter aCode = new StringWriter();

            aCode.WriteLine( "    </p>" );
            aCode.WriteLine( "  </body>" );
            aCode.WriteLine( "</html>" );

            return aCode.ToString();
        }


        /// <summary>
        /// HTML output needs no markup around each element, so both element wrappers return empty
        /// strings.
        /// </summary>
        public string GetElementWrapperTop()
        {
            return ( "" );
        }


        public string GetElementWrapperEnd()
        {
            return ( "" );
        }


        /// <summary>
        /// Closing the current paragraph and opening the next one is what separates source lines in
        /// the page.
        /// </summary>
        public string GetNewLine()
        {
            StringWriter aCode = new StringWriter();

            aCode.WriteLine( "      </p>" );
            aCode.WriteLine( "      <p>" );

            return aCode.ToString();
        }

        #endregion
    }

    #endregion
}
