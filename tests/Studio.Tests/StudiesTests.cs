using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    [Collection("Suite")]
    public class StudiesTests
    {
        private static readonly XNamespace Wpf = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public StudiesTests(SuiteFixture theSuite)
        {
            MedicalRecordProvider.Instance.LoadData();
        }

        [Fact]
        public void ShippedCataloguesLoad()
        {
            MedicalRecordProvider aProvider = MedicalRecordProvider.Instance;
            Assert.Equal("Sturz vom Fahrrad", aProvider.StudyTitles.Single().Value);
            Assert.Equal(new[] { "Unterarmfraktur" }, aProvider.GetEmergencyTitles("Sturz vom Fahrrad").Select(aTitle => aTitle.Value));
            Assert.Equal(new[] { "Radweg" }, aProvider.GetLocationTitles("Sturz vom Fahrrad").Select(aTitle => aTitle.Value));
            Assert.Equal("O-Allgemein", aProvider.GetLocationByTitle("allgemein").Attribute("Name").Value);
            Assert.True(aProvider.DataStudysData.Elements("Fallbeispiel").Any());
            Assert.Single(aProvider.GetLocationExpressions());
            Assert.Single(aProvider.GetQualificationExpressions());
            Assert.Equal("Wärme erhalten", aProvider.ExtensionsTreatments.Single().Value);
        }

        [Fact]
        public void ErrorReportShowsExceptionsAndFrames()
        {
            XElement aReport = new XElement("ErrorReport",
                new XElement("GarralioMan", new XElement("Drawing", new XElement(Wpf + "Canvas", new XAttribute("Width", "200")))),
                new XElement("ExceptionTrace",
                    new XElement("Exception", new XElement("Text", "außen"), new XElement("Type", "TorneNex.SymeLix.GarbeLor")),
                    new XElement("Exception", new XElement("Text", "innen"), new XElement("Type", "System.ArgumentException"))),
                new XElement("StackTrace",
                    new XElement("StackItem", new XAttribute("Origin", "Application"),
                        new XElement("Artefact", new XElement("Namespace", "TorneNex.SymeLix."), new XElement("MethodName", "Study.Load"), new XElement("ArgumentList", "()"))),
                    new XElement("StackItem", new XAttribute("Origin", "System"),
                        new XElement("Artefact", new XElement("Signature", "System.Linq.Enumerable.Single()")))));

            XElement aDocument = ErrorReportXamlEngine.GetErrorReportXamlXElement(aReport);

            Assert.Equal(Wpf + "FlowDocument", aDocument.Name);
            Assert.Single(aDocument.Descendants(Wpf + "Canvas"));
            XElement aExceptions = aDocument.Descendants(Wpf + "Section").Single(aSection => aSection.Attribute("Name").Value == "ExceptionTrace");
            Assert.Contains("außen", aExceptions.Value);
            Assert.Contains("System.ArgumentException", aExceptions.Value);
            XElement aFrames = aDocument.Descendants(Wpf + "Section").Single(aSection => aSection.Attribute("Name").Value == "StackTrace");
            Assert.Equal(3, aFrames.Elements(Wpf + "Paragraph").Count());
            Assert.Contains("Study.Load", aFrames.Value);
            Assert.Contains("Enumerable.Single()", aFrames.Value);
        }
    }
}
