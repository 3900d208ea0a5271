using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// The product data creators as the StudioWindow runs them: one controller on a reporting,
    /// cancellable worker, the creator's Create, then the status report.
    /// </summary>
    [Collection("Suite")]
    public class ProductDataTests
    {
        private static readonly XNamespace Xhtml = "http://www.w3.org/1999/xhtml";

        private readonly SuiteFixture mySuite;

        public ProductDataTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;
        }

        private static DataCreationController NewController(object theArgument = null)
        {
            return new DataCreationController(new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true }, new DoWorkEventArgs(theArgument), "Test");
        }

        private string SuitePath(string theRelativePath)
        {
            return Path.Combine(mySuite.SuiteDirectoryPath, theRelativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        private static void DrawPng(string theFilePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(theFilePath));
            using (Bitmap aBitmap = new Bitmap(40, 40))
            {
                using (Graphics aGraphics = Graphics.FromImage(aBitmap))
                    aGraphics.FillEllipse(Brushes.Red, 4, 4, 32, 32);
                aBitmap.Save(theFilePath, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Runs theRun with the files named kept as they were: the creators rewrite shipped
        /// registers and overviews of the suite.
        /// </summary>
        private void KeepFiles(Action theRun, params string[] theRelativePaths)
        {
            string[] aFilePaths = theRelativePaths.Select(mySuite.ApplicationPath).ToArray();
            string[] aContents = aFilePaths.Select(aPath => File.Exists(aPath) ? File.ReadAllText(aPath) : null).ToArray();
            try
            {
                theRun();
            }
            finally
            {
                for (int i = 0; i < aFilePaths.Length; i++)
                {
                    if (aContents[i] == null)
                        File.Delete(aFilePaths[i]);
                    else
                        File.WriteAllText(aFilePaths[i], aContents[i]);
                }
            }
        }

        [Fact]
        public void TemplateIconFamiliesBecomeSixSizesEachInTheRegister()
        {
            Func<DataCreationController, bool>[] aCreators =
            {
                aController => new AgeGroupIconsCreator(aController).Create(),
                aController => new ApplicationIconsCreator(aController).Create(),
                aController => new LateralityIconsCreator(aController).Create(),
                aController => new QualificationIconsCreator(aController).Create()
            };
            string[] aFamilies = { "Altersgruppe", "Applikation", "Seitigkeit", "Qualifikation" };
            foreach (string aFamily in aFamilies)
                DrawPng(SuitePath(string.Format(@"Sf-Pictures\Icons\Templates\{0}-Test.png", aFamily)));
            Directory.CreateDirectory(SuitePath(@"Sf-Images\Data\Icons\Images"));

            KeepFiles(() =>
            {
                foreach (Func<DataCreationController, bool> aCreator in aCreators)
                    Assert.True(aCreator(NewController()));

                XElement aRegister = XElement.Load(mySuite.ApplicationPath(@"Data\Images\Icons.xml"));
                foreach (string aFamily in aFamilies)
                {
                    Assert.Equal(new[] { "016", "032", "048", "064", "096", "128" }.Select(aSize => string.Format("Icon::{0}-Test::{1}x{1}", aFamily, aSize)),
                        aRegister.Element(aFamily).Elements("Icon").Select(aIcon => aIcon.Attribute("UniformIconIdentifier").Value));
                    using (Bitmap aIcon = new Bitmap(SuitePath(string.Format(@"Sf-Images\Data\Icons\Images\{0}-Test--128x128.png", aFamily))))
                        Assert.Equal(128, aIcon.Width);
                }
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), aRegister.Attribute("Version").Value);
            }, @"Data\Images\Icons.xml");
        }
    }
}
