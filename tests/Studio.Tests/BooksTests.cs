/*
 * Tests the book pipeline from three sides: the shared document container, the link pass of
 * ProductDataLinkCreator on a small hand-made Section, and the website and eBook pages that
 * XamlBookCreator writes from the ticked topics of a tree. The last test writes its own XAML topic
 * files and tree, so its topics do not come from shipped documents. Every call of NewDirectoryPath
 * gives a fresh folder name under the suite directory, so the products of different tests and
 * calls never share a folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// The class joins the xUnit collection "Suite": its tests share one SuiteFixture and do not
    /// run in parallel with the other classes of that collection.
    /// </summary>
    [Collection("Suite")]
    public class BooksTests
    {
        private static readonly XNamespace Wpf = XamlEngine.WpfNamespace;

        private readonly SuiteFixture myFixture;

        public BooksTests(SuiteFixture theFixture)
        {
            myFixture = theFixture;
        }

        /// <summary>
        /// The name is "Books-" followed by a GUID in "N" form (32 hex digits, no dashes).
        /// Path.Combine only builds the path; the folder is made by the creator or by the test.
        /// </summary>
        private string NewDirectoryPath()
        {
            return Path.Combine(myFixture.SuiteDirectoryPath, "Books-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void DocumentContainerHoldsTheSharedStylesWithTheirAttributes()
        {
            // GetDocumentContainer is called on the type itself, so no controller or creator
            // instance is needed.
            XElement aContainer = XamlDocumentCreator.GetDocumentContainer();

            // Single fails unless exactly one Style in FlowDocument.Resources has the x:Key
            // "Remark".
            XElement aRemark = aContainer.Element(Wpf + "FlowDocument.Resources").Elements(Wpf + "Style").Single(aStyle => (string)aStyle.Attribute(XamlEngine.XNamespace + "Key") == "Remark");
            Assert.Equal("Paragraph", aRemark.Attribute("TargetType").Value);
            Assert.Equal("{StaticResource Text}", aRemark.Attribute("BasedOn").Value);
            // No element named attribute in the XSLT namespace is left in the container, while the
            // checks above need TargetType and BasedOn as real attributes.
            Assert.Empty(aContainer.Descendants(XName.Get("attribute", "http://www.w3.org/1999/XSL/Transform")));
            // CreateBook adds each page topic to this Section.
            Assert.NotNull(aContainer.Element(Wpf + "Section"));
        }

        [Fact]
        public void LinkPassRewritesSelectedTargetsEliminatesTheOthersAndKeepsExcludedTags()
        {
            // One paragraph per case of the link pass: a target that is ticked in the tree, a
            // target that is in the tree but not ticked (inside a Span), a location that is in no
            // Topic, and a Tag that is not an identifier.
            XElement aBook = XElement.Parse(@"<Section xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>
                <Paragraph Style='TextLink' Tag='XhtmlFilePath::Data\Documents\Text\A.xhtml'>A</Paragraph>
                <Paragraph><Span Style='Link' Tag='StressFactor::Hitze'>B</Span></Paragraph>
                <Paragraph Style='TextLink' Tag='Location::Schule'>C</Paragraph>
                <Paragraph Tag='Abbildung'>D</Paragraph>
              </Section>");
            XmlDocument aTree = new XmlDocument();
            aTree.LoadXml(@"<Documents><Chapter><Section>
                <Topic UniformDocumentIdentifier='XhtmlFilePath::Data\Documents\Text\A.xhtml' UniformArtefactIdentifier='TopicA' IsSelected='True' />
                <Topic UniformDocumentIdentifier='StressFactor::Hitze' UniformArtefactIdentifier='TopicB' IsSelected='False' />
              </Section></Chapter></Documents>");

            // Create gets the Topic nodes directly, as CreateBook hands it the tree items that
            // have a UniformDocumentIdentifier. It returns true even though two links have no
            // ticked target.
            Assert.True(new ProductDataLinkCreator(SuiteFixture.CreateController()).Create(aBook, aTree.SelectNodes("//Topic"), Path.GetTempPath()));

            XElement[] aParagraphs = aBook.Elements().ToArray();
            // The ticked target becomes "<UniformArtefactIdentifier>.html", the same name
            // GetTopicFilePath writes the topic page under.
            Assert.Equal("TopicA.html", aParagraphs[0].Attribute("Tag").Value);
            XElement aSpan = aParagraphs[1].Element(Wpf + "Span");
            // Both the unticked target and the target outside the tree become plain text. The Span
            // loses its Tag and its Style, and the Paragraph loses its Tag while its TextLink
            // style becomes Text.
            Assert.True(aSpan.Attribute("Tag") == null && aSpan.Attribute("Style") == null);
            Assert.True(aParagraphs[2].Attribute("Tag") == null && aParagraphs[2].Attribute("Style").Value == "Text");
            Assert.Equal("Abbildung", aParagraphs[3].Attribute("Tag").Value);
        }

        /// <summary>
        /// Two chapters, the ticked topics A and C, the unticked B; A links to a stress factor outside
        /// the tree and to a web site. Each product's pages come through the book.
        /// </summary>
        [Fact]
        public void WebsiteAndEBookPagesOfTheTickedTopics()
        {
            // Each topic file has its own resource Style, a HeadLine1 title "Thema <name>", a link
            // to a stress factor that no tree item has, and an external link.
            string aSourceDirectoryPath = NewDirectoryPath();
            Directory.CreateDirectory(aSourceDirectoryPath);
            foreach (string aName in new[] { "A", "B", "C" })
                File.WriteAllText(Path.Combine(aSourceDirectoryPath, aName + ".xaml"),
                    "<FlowDocument xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
                    "<FlowDocument.Resources><Style x:Key='Own' TargetType='Paragraph' /></FlowDocument.Resources>" +
                    "<Paragraph Style='{StaticResource HeadLine1}'><Span>Thema " + aName + "</Span></Paragraph>" +
                    "<Paragraph Style='{StaticResource Text}'>Siehe <Span Style='{StaticResource Link}' Tag='StressFactor::Hitze'>Hitze</Span> und " +
                    "<Span Style='{StaticResource Link}' Tag='/ExternalLink/https://www.example.org/hilfe'>Hilfsorganisation</Span>.</Paragraph></FlowDocument>");
            // Chapter 1 holds A (ticked) and B (no IsSelected, so not ticked); chapter 2 holds C
            // (ticked). The topics name their files by XamlFilePath identifiers with full paths.
            string aTreeText = string.Format(@"<Documents>
                <Chapter DisplayTitle='Einführung'><Section DisplayTitle='Studio'>
                  <Topic DisplayTitle='A' UniformDocumentIdentifier='XamlFilePath::{0}' IsSelected='True' />
                  <Topic DisplayTitle='B' UniformDocumentIdentifier='XamlFilePath::{1}' />
                </Section></Chapter>
                <Chapter DisplayTitle='Anhang'><Section DisplayTitle='Mehr'>
                  <Topic DisplayTitle='C' UniformDocumentIdentifier='XamlFilePath::{2}' IsSelected='True' />
                </Section></Chapter></Documents>", Path.Combine(aSourceDirectoryPath, "A.xaml"), Path.Combine(aSourceDirectoryPath, "B.xaml"), Path.Combine(aSourceDirectoryPath, "C.xaml"));
            XmlDocument aScreenTree = new XmlDocument();
            aScreenTree.LoadXml(aTreeText);
            // CreateBook pairs the descendants of both trees in document order, so the UID tree is
            // a clone with only "Topic<title>" identifiers added, giving it the same shape.
            XmlDocument aUidTree = (XmlDocument)aScreenTree.Clone();
            foreach (XmlElement aTopic in aUidTree.SelectNodes("//Topic"))
                aTopic.SetAttribute("UniformArtefactIdentifier", "Topic" + aTopic.GetAttribute("DisplayTitle"));

            string aHtml4DirectoryPath = NewDirectoryPath();
            // HTML4: the external link becomes an anchor, the stress-factor link is reduced to its
            // text, and only the ticked topics A and C get pages.
            Assert.True(new XamlBookCreator(SuiteFixture.CreateController()).CreateHtml4WebsitePages(aScreenTree, aUidTree, aHtml4DirectoryPath));
            string aHtml4Topic = File.ReadAllText(Path.Combine(aHtml4DirectoryPath, "TopicA.html"));
            Assert.Contains("<a href=\"https://www.example.org/hilfe\">Hilfsorganisation</a>", aHtml4Topic);
            Assert.Contains("Siehe Hitze und", aHtml4Topic);
            Assert.True(File.Exists(Path.Combine(aHtml4DirectoryPath, "TopicC.html")) && !File.Exists(Path.Combine(aHtml4DirectoryPath, "TopicB.html")));

            string aHtml5DirectoryPath = NewDirectoryPath();
            Assert.True(new XamlBookCreator(SuiteFixture.CreateController()).CreateHtml5WebsitePages(aScreenTree, aUidTree, aHtml5DirectoryPath));
            // The HTML5 pages start with the HTML5 doctype. The index and the control panel link
            // only the pages of the ticked topics.
            Assert.StartsWith("<!DOCTYPE html>", File.ReadAllText(Path.Combine(aHtml5DirectoryPath, "TopicC.html")));
            foreach (string aPage in new[] { "index.html", "ControlPanel.html" })
            {
                string aText = File.ReadAllText(Path.Combine(aHtml5DirectoryPath, aPage));
                Assert.True(aText.Contains("href=\"TopicA.html\"") && aText.Contains("href=\"TopicC.html\"") && !aText.Contains("TopicB"), aPage);
            }

            string aEBookDirectoryPath = NewDirectoryPath();
            // Both chapters hold a ticked topic, so both get a chapter page, named by their place
            // in the tree with two digits.
            Assert.True(new XamlBookCreator(SuiteFixture.CreateController()).CreateEBookPages(aScreenTree, aUidTree, aEBookDirectoryPath));
            XNamespace aXhtml = "http://www.w3.org/1999/xhtml";
            // The first chapter's h1 carries the number and title from GetChapterTitle; the second
            // chapter's h1 is its title alone.
            Assert.Equal("Kapitel 1 - Einführung", XElement.Load(Path.Combine(aEBookDirectoryPath, "Chapter-01.html")).Descendants(aXhtml + "h1").Single().Value);
            Assert.Equal("Anhang", XElement.Load(Path.Combine(aEBookDirectoryPath, "Chapter-02.html")).Descendants(aXhtml + "h1").Single().Value);
            // The first paragraph of the eBook topic page is the topic's HeadLine1 text; Trim
            // removes the whitespace around it.
            Assert.Equal("Thema C", XElement.Load(Path.Combine(aEBookDirectoryPath, "TopicC.html")).Descendants(aXhtml + "p").First().Value.Trim());
        }
    }
}
