/*
 * Checks the title conformity report of DocumentTitleConformityProvider on two shipped XHTML
 * documents, each found by the end of its FilePath: one is conform with a DisplayTitle, and the
 * other is not conform, with a Title set and an empty DisplayTitle.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class DocumentTitleConformityTests
    {
        [Fact]
        public void ReportsEachShippedXhtmlDocumentWithItsConformity()
        {
            // Single fails if a name ending matches no document, or more than one.
            XElement aData = new DocumentTitleConformityProvider().DocumentTitleConformityData;

            // The manager's help page has head title and h1 alike; the eBook cover has no h1.
            XElement aHelp = aData.Elements("Document").Single(aItem => aItem.Element("FilePath").Value.EndsWith("Informationsmanager.xhtml"));
            Assert.Equal("True", aHelp.Attribute("IsConform").Value);
            Assert.Equal("Informationsmanager", aHelp.Element("DisplayTitle").Value);
            XElement aCover = aData.Elements("Document").Single(aItem => aItem.Element("FilePath").Value.EndsWith("CoverPage-EpubBook.xhtml"));
            Assert.Equal("False", aCover.Attribute("IsConform").Value);
            Assert.Equal("Deckblatt", aCover.Element("Title").Value);
            Assert.Equal("", aCover.Element("DisplayTitle").Value);
        }
    }
}
