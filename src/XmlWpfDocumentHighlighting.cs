/*
 * Renders XML tokens as XAML Span markup inside a FlowDocument, and each Span takes a keyed style
 * defined in the resources that GetDocumentWrapperTop writes. GetDocumentWrapperTop, the colored
 * tokens and GetDocumentWrapperEnd together form one FlowDocument whose single Paragraph holds
 * TextBlocks. GetNewLine closes the current TextBlock, inserts a LineBreak and opens the next one,
 * so each source line is its own TextBlock. Token kinds whose text may hold markup characters are
 * put in CDATA sections marked xml:space='preserve', so the XAML parser keeps their characters and
 * spaces as written.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace TorneNex.SymeLix
{
    #region Wpf FlowDocument Highlighting Class

    public class XmlWpfDocumentHighlighting : IXmlHighlighting
    {
        #region IXmlHighlighting Members

        public string GetColoredDeclaration( string theDeclaration )
        {
            // Declarations are not placed in CDATA, so their angle brackets must be entities for
            // the XAML to parse. The doubled braces are string.Format escapes that produce a
            // single-braced StaticResource markup extension.
            return ( string.Format( "<Span Style='{{StaticResource DeclarationStyle}}'>{0}</Span>", theDeclaration.Replace( "\"", "'" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) ) );
        }


        public string GetColoredAttributeName( string theName )
        {
            // The name is inserted as is, so it must already be text the XAML parser accepts.
            return ( string.Format( "<Span Style='{{StaticResource AttributeNameStyle}}'>{0}</Span>", theName ) );
        }


        public string GetColoredAttributeValue( string theValue )
        {
            // xml:space='preserve' keeps the value's spaces when parsed. Because the text sits in
            // a CDATA section, the entity replacements reach the view as literal text, for example
            // "a<b" shows as "a&lt;b".
            return ( string.Format( "<Span xml:space='preserve' Style='{{StaticResource AttributeValueStyle}}'><![CDATA[{0}]]></Span>", theValue.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) ) );
        }


        public string GetColoredElementName( string theName )
        {
            return ( string.Format( "<Span Style='{{StaticResource ElementNameStyle}}'>{0}</Span>", theName ) );
        }


        public string GetColoredElementText( string theText )
        {
            // Element text uses the same CDATA wrapping and the same replacements as attribute
            // values.
            return ( string.Format( "<Span xml:space='preserve' Style='{{StaticResource ElementTextStyle}}'><![CDATA[{0}]]></Span>", theText.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) ) );
        }


        public string GetColoredCDataSectionText( string theText )
        {
            // CDATA section content goes into the CDATA wrapper unchanged, so its angle brackets
            // and ampersands reach the view as typed.
            return ( string.Format( "<Span xml:space='preserve' Style='{{StaticResource CDataSectionTextStyle}}'><![CDATA[{0}]]></Span>", theText ) );
        }


        public string GetColoredComment( string theComment )
        {
            // Comments are wrapped the same way as CDATA text and are not escaped at all.
            return ( string.Format( "<Span xml:space='preserve' Style='{{StaticResource CommentStyle}}'><![CDATA[{0}]]></Span>", theComment ) );
        }


        public string GetColoredProcessingInstruction( string theProcessingInstruction )
        {
            // Processing instructions are handled like declarations: they stay outside CDATA, so
            // their brackets are escaped and double quotes become single quotes.
            return ( string.Format( "<Span Style='{{StaticResource ProcessingInstructionStyle}}'>{0}</Span>", theProcessingInstruction.Replace( "\"", "'" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) ) );
        }


        public string GetColoredDelimiter( string theDelimiter )
        {
            // Delimiters sit outside CDATA, so their angle brackets are escaped for the parser to
            // read them as text.
            return ( string.Format( "<Span Style='{{StaticResource DelimiterStyle}}'>{0}</Span>", theDelimiter.Replace( "<", "&lt;" ).Replace( ">", "&gt;" ) ) );
        }


        public string GetColoredSpace( string theSpace )
        {
            // xml:space='preserve' keeps runs of spaces that the parser would otherwise collapse.
            // A space needs no escaping.
            return ( string.Format( "<Span xml:space='preserve'>{0}</Span>", theSpace ) );
        }


        public string GetColoredPrefix( string thePrefix )
        {
            return ( string.Format( "<Span xml:space='preserve'>{0}</Span>", thePrefix ) );
        }


        public string GetDocumentWrapperTop()
        {
            StringWriter aCode = new StringWriter();

            // The default namespace is the WPF presentation namespace, and x supplies the x:Key
            // and x:Type used by the styles below.
            aCode.WriteLine( "<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:sys='clr-namespace:System;assembly=mscorlib' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" );
            aCode.WriteLine( "  <FlowDocument.Resources>" );
            aCode.WriteLine( "    <Style TargetType='{x:Type FlowDocument}'>" );
            // A 50 cm page width gives each line plenty of room before the TextBlocks wrap.
            aCode.WriteLine( "      <Setter Property='PageWidth' Value='50.0cm' />" );
            aCode.WriteLine( "      <Setter Property='Background' Value='White' />" );
            aCode.WriteLine( "      <Setter Property='FontFamily' Value='Consolas, Courier New' />" );
            aCode.WriteLine( "      <Setter Property='FontSize' Value='12' />" );
            aCode.WriteLine( "    </Style>" );
            // This implicit style makes every line's TextBlock wrap its text instead of clipping
            // it.
            aCode.WriteLine( "    <Style TargetType='{x:Type TextBlock}'>" );
            aCode.WriteLine( "      <Setter Property='TextWrapping' Value='Wrap' />" );
            aCode.WriteLine( "    </Style>" );
            // Each keyed Span style below matches a StaticResource name used by a token method.
            // Renaming only one side makes the StaticResource lookup fail when the XAML is loaded.
            aCode.WriteLine( "    <Style x:Key='DeclarationStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='SlateGray' />" );
            aCode.WriteLine( "      <Setter Property='FontWeight' Value='Bold' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='ProcessingInstructionStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='SlateGray' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='CommentStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Green' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='DelimiterStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Blue' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='AttributeNameStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Brown' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='AttributeValueStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Black' />" );
            aCode.WriteLine( "      <Setter Property='FontWeight' Value='Bold' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='ElementNameStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Brown' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='ElementTextStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Black' />" );
            aCode.WriteLine( "      <Setter Property='FontWeight' Value='Bold' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "    <Style x:Key='CDataSectionTextStyle' TargetType='{x:Type Span}'>" );
            aCode.WriteLine( "      <Setter Property='Foreground' Value='Black' />" );
            aCode.WriteLine( "      <Setter Property='FontWeight' Value='Bold' />" );
            aCode.WriteLine( "    </Style>" );
            aCode.WriteLine( "  </FlowDocument.Resources>" );
            // The Section, Paragraph and TextBlock left open here are closed in reverse order by
            // GetDocumentWrapperEnd.
            aCode.WriteLine( "  <Section>" );
            aCode.WriteLine( "    <Paragraph>" );
            aCode.WriteLine( "      <TextBlock>" );

            return aCode.ToString();
        }


        public string GetDocumentWrapperEnd()
        {
            StringWriter aCode = new StringWriter();

            aCode.WriteLine( "      </TextBlock>" );
            aCode.WriteLine( "    </Paragraph>" );
            aCode.WriteLine( "  </Section>" );
            aCode.WriteLine( "</FlowDocument>" );

            return aCode.ToString();
        }


        /// <summary>
        /// FlowDocument output needs no markup around each element, so both element wrappers return
        /// empty strings.
        /// </summary>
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
            StringWriter aCode = new StringWriter();

            // Lines are separated by ending the TextBlock and putting a LineBreak in the shared
            // Paragraph. The TextBlock opened here is closed by the next GetNewLine or by
            // GetDocumentWrapperEnd.
            aCode.WriteLine( "      </TextBlock>" );
            aCode.WriteLine( "      <LineBreak/>" );
            aCode.WriteLine( "      <TextBlock>" );

            return aCode.ToString();
        }

        #endregion
    }

    #endregion
}
