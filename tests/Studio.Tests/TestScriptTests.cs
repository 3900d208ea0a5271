/*
 * Tests building a test script from the examination scope tree: ticking items in the provider's
 * shared ScopeTree, turning it into test script data with grading keys, and rendering the
 * questions, answers and trainer sheets plus a single test item page as FlowDocuments.
 * GetTickedScopeTree changes the shared tree in place, but it sets the same three items on every
 * call, so the tests give the same data in any order.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class TestScriptTests
    {
        /// <summary>
        /// The fixture is taken only to join the shared suite. The instance is not kept.
        /// </summary>
        public TestScriptTests(SuiteFixture theFixture)
        {
        }

        /// <summary>
        /// The scope tree with A-01, A-02 (Atmung) and F-01 (Funk) ticked, as the window ticks it.
        /// </summary>
        private static XmlDocument GetTickedScopeTree()
        {
            // This is the provider's own tree, not a copy, so the ticks stay set for later tests.
            XmlDocument aScopeTree = ExaminationProvider.Instance.ScopeTree;
            foreach (string aId in new[] { "A-01", "A-02", "F-01" })
                ((XmlElement)aScopeTree.SelectSingleNode(string.Format("//TestItem[@Id='{0}']", aId))).SetAttribute("IsSelected", "True");
            return aScopeTree;
        }

        [Fact]
        public void ScopeTreeSelectionGivesTestScriptDataWithGradingKeys()
        {
            XmlDocument aScopeTree = GetTickedScopeTree();
            Assert.Equal(new[] { "Sanitätsdienstliche Grundlagen", "Einsatzorganisation" }, aScopeTree.SelectNodes("/TestScript/Skill/@DisplayTitle").Cast<XmlNode>().Select(aNode => aNode.Value));
            Assert.Equal(6, aScopeTree.SelectNodes("//Category/TestItem").Count);
            Assert.Equal("TestItem::K-01", aScopeTree.SelectSingleNode("//TestItem[@Id='K-01']/@UniformDocumentIdentifier").Value);

            // Only the document element is passed, which is the TestScript root with its Skill
            // children.
            XElement aData = TestScriptEngine.GetTestScriptData(aScopeTree.DocumentElement);

            // Unticked items, and the category and skill left empty, are dropped; the rest become full items.
            Assert.Empty(aData.Descendants("Category"));
            Assert.Equal(new[] { "A-01", "A-02", "F-01" }, aData.Elements("Skill").Elements("TestItem").Select(aItem => aItem.Attribute("Id").Value));
            Assert.Equal("Abschlusstest Grundlehrgang", aData.Descendants("TestItem").First().Element("Usage").Element("Test").Value);
            Assert.Null(aData.Descendants("TestItem").ElementAt(1).Element("Usage"));
            // Building the data leaves the tree's selection as it was: three items ticked.
            Assert.Equal(3, aScopeTree.SelectNodes("//TestItem[@IsSelected='True']").Count);

            XElement[] aGradingKeys = aData.Element("GradingKeys").Elements("GradingKey").ToArray();
            Assert.Equal(new[] { "10", "5" }, aGradingKeys.Select(aKey => aKey.Attribute("TargetValue").Value));
            Assert.Equal(new[] { "5", "2" }, aGradingKeys.Select(aKey => aKey.Attribute("ActualValue").Value));
            // The first key's first grade starts at 5, its ActualValue, and its last grade ends at
            // 0.
            Assert.Equal("5", aGradingKeys[0].Element("Grades").Elements("Grade").First().Attribute("StartValue").Value);
            Assert.Equal("0", aGradingKeys[0].Element("Grades").Elements("Grade").Last().Attribute("EndValue").Value);
        }

        [Fact]
        public void GradeBoundsStayInOrderWithFewPoints()
        {
            // The ticked skills give 5 and 2 points: no grade ends above the points it starts at.
            XElement aData = TestScriptEngine.GetTestScriptData(GetTickedScopeTree().DocumentElement);

            // The int conversion parses the attribute text and throws if the attribute is missing.
            // The grade's XML is the failure message.
            Assert.All(aData.Descendants("Grade"), aGrade => Assert.True((int)aGrade.Attribute("StartValue") >= (int)aGrade.Attribute("EndValue"), aGrade.ToString()));
        }

        [Fact]
        public void SheetsAndTestItemPageAreFlowDocuments()
        {
            XElement aData = TestScriptEngine.GetTestScriptData(GetTickedScopeTree().DocumentElement);

            // Each writer's text is parsed back to XML. Value joins all its text, which is enough
            // for the Contains checks.
            string aQuestions = XElement.Parse(DocumentTransformer.GetTestScriptQuestionsXamlStringWriter(aData).ToString()).Value;
            string aAnswers = XElement.Parse(DocumentTransformer.GetTestScriptAnswersXamlStringWriter(aData).ToString()).Value;
            XElement aTrainer = XElement.Parse(DocumentTransformer.GetTestScriptTrainerXamlStringWriter(aData).ToString());
            XElement aTestItem = DocumentServer.GetDocument("TestItem::A-01");

            // The questions sheet shows each choice with an empty box and does not show the
            // correct answer.
            Assert.Contains("☐ 4 bis 6 Atemzüge pro Minute", aQuestions);
            Assert.DoesNotContain("Atemnot", aQuestions);
            Assert.Contains("3. Womit beenden Sie einen Funkspruch", aAnswers);
            // The answers sheet numbers the questions and ticks only the correct choices, leaving
            // out the wrong ones.
            Assert.Contains("✓ Atemnot", aAnswers);
            Assert.DoesNotContain("4 bis 6", aAnswers);
            Assert.Equal(2 * (6 + 1), aTrainer.Descendants(XamlEngine.WpfNamespace + "TableRow").Count());
            Assert.Contains("verwendet in: Abschlusstest Grundlehrgang", aTrainer.Value);
            Assert.Equal(XamlEngine.WpfNamespace + "FlowDocument", aTestItem.Name);
            Assert.Contains("Prüfungsfrage A-01", aTestItem.Value);
            Assert.Contains("Abschlusstest Grundlehrgang", aTestItem.Value);

            // An unknown test item fails as the program's own error (GarbeLor, internal).
            System.ApplicationException aError = Assert.ThrowsAny<System.ApplicationException>(() => DocumentServer.GetDocument("TestItem::X-99"));
            Assert.Equal("Get Test Item of id 'X-99' failed.", aError.InnerException.Message);
        }
    }
}
