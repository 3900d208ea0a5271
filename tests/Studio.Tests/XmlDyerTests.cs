/*
 * Runs one XML fragment through XmlDyer with each of three highlightings. The fragment holds a
 * declaration, an escaped attribute, a comment, an entity, CDATA and an empty element. The plain
 * output must still parse, the HTML must mark element names, and the WPF output must be a
 * FlowDocument.
 */
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class XmlDyerTests
    {
        private const string Fragment = "<?xml version=\"1.0\"?><Study Title=\"A &amp; B\"><!-- note --><Text>x &lt; y</Text><![CDATA[raw]]><Empty/></Study>";

        [Fact]
        public void EachHighlightingWritesEveryToken()
        {
            string aPlain = new XmlDyer { Highlighting = new XmlXmlHighlighting() }.Dye(Fragment);
            Assert.Equal("A & B", XElement.Parse(aPlain.Substring(aPlain.IndexOf("<Study"))).Attribute("Title").Value);
            Assert.Contains("<![CDATA[raw]]>", aPlain);

            string aHtml = new XmlDyer { Highlighting = new XmlHtmlHighlighting() }.Dye(Fragment);
            Assert.StartsWith("<html>", aHtml.TrimStart());
            // Replace makes the check pass whichever quote character the HTML uses.
            Assert.Contains("class='ElementName'", aHtml.Replace('"', '\''));
            Assert.Contains("note", aHtml);

            string aXaml = new XmlDyer { Highlighting = new XmlWpfDocumentHighlighting() }.Dye(Fragment);
            XElement aDocument = XElement.Parse(aXaml);
            Assert.Equal("FlowDocument", aDocument.Name.LocalName);
            Assert.Contains("Study", aDocument.Value);
        }
    }
}
