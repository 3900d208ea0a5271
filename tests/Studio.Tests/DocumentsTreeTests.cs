using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class DocumentsTreeTests
    {
        public DocumentsTreeTests(SuiteFixture theSuite)
        {
            // As the window's start does: the generated topics of the tree read the catalogues.
            MedicalRecordProvider.Instance.LoadData();
        }

        [Fact]
        public void TheDocumentsTreeGivesTheArtefactIdentifiers()
        {
            ArtefactUidManagerDictionary aDictionary = new ArtefactUidManagerDictionary();

            // A topic: its artefact identifier from TextIdentifiers.xml, its title from the document's head line.
            XElement aTopic = aDictionary.GetDocumentIdentifier(@"XamlFilePath::Data\Documents\Xaml\Bedienung.xaml");
            Assert.Equal("Topic7a6b5c4d3e2f10293847566574839201", aTopic.Attribute("UniformArtefactIdentifier").Value);
            Assert.Equal("Topic", aTopic.Attribute("DocumentLevel").Value);
            Assert.Equal("Bedienung des Studios", aTopic.Attribute("Title").Value);
            Assert.Equal("Bedienung", aTopic.Attribute("DisplayTitle").Value);

            // Information items and examination pages carry the shared head line too.
            Assert.Equal("Glossar: Fraktur", aDictionary.GetDocumentIdentifier("Information.List.Supplement-Glossary::Fraktur").Attribute("Title").Value);
            Assert.Equal("Fragenkatalog: Einsatzorganisation", aDictionary.GetDocumentIdentifier("ExaminationSkill::Einsatzorganisation").Attribute("Title").Value);
            Assert.Equal("Prüfungsfrage A-01", aDictionary.GetDocumentIdentifier("TestItem::A-01").Attribute("Title").Value);

            // A section has no document: its key and title come from its display title.
            XElement aSection = aDictionary.GetDocumentIdentifier("Section - Studio");
            Assert.Equal("Section5b0e9d0c6a2f4a7e9c1d2e3f4a5b6c7d", aSection.Attribute("UniformArtefactIdentifier").Value);
            Assert.Equal("Studio", aSection.Attribute("Title").Value);

            // Chapters carry no artefact identifier, and the screen tree has none at all.
            Assert.Empty(DocumentsTreeProvider.ArtefactUidManagerTree.SelectNodes("//Chapter[@UniformArtefactIdentifier]").Cast<XmlNode>());
            Assert.Empty(DocumentsTreeProvider.ScreenTree.SelectNodes("//*[@UniformArtefactIdentifier]").Cast<XmlNode>());
        }
    }
}
