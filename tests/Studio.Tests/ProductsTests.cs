/*
 * Builds product folders from a small source tree made for each test: a target folder comes from
 * PathProvider and an edition's creators run in turn on one controller. The files read back from
 * the target then show what was copied, created or left out. Each source file holds its own
 * relative path as text, so a copied file's content shows where it came from. xUnit creates a new
 * instance for each test, so the constructor copies the release lists and service configuration
 * and builds a fresh temp source tree every time.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// The products as the StudioWindow makes them: the creators of an edition one after the other
    /// on one controller whose worker argument is the edition id, from a laid-out source tree into
    /// a new product folder. Left out: the configuration creators (EditionIdConverter is WPF) and
    /// the study search index (the study data page draws the GarralioMan through WPF).
    /// </summary>
    [Collection("Suite")]
    public class ProductsTests
    {
        private readonly SuiteFixture mySuite;
        /// <summary>
        /// A temp folder with a new GUID for each instance, so two tests never share a source tree.
        /// </summary>
        private readonly string mySourceRootDirectoryPath;

        public ProductsTests(SuiteFixture theSuite)
        {
            mySuite = theSuite;

            // The release lists and the service configuration ship beside Data in the application folder.
            SuiteFixture.CopyDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReleaseManager"), mySuite.ApplicationPath("ReleaseManager"));
            // Overwrites any copy an earlier test left behind.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StudyService.dll.config"), mySuite.ApplicationPath("StudyService.dll.config"), true);

            mySourceRootDirectoryPath = Path.Combine(Path.GetTempPath(), "Studio-Source-" + Guid.NewGuid().ToString("N"));
            foreach (string aFilePath in new[] { "Studio.exe", "Studio.exe.config", @"Data\Xslt\Test.xslt", @"Data\MedicalCases\Fallbeispiele.xml", @"Data\MedicalCases\Bilder\Test.png", @"Data-Pool\Trainings\Test.xml", @"Archive\Trainings\Test.xml" })
            {
                string aSourceFilePath = Path.Combine(mySourceRootDirectoryPath, aFilePath.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(aSourceFilePath));
                // The content is the backslash form of the path; the checks against the target
                // compare it exactly.
                File.WriteAllText(aSourceFilePath, aFilePath);
            }
        }

        private static string TargetPath(string theTargetRootDirectoryPath, string theRelativePath)
        {
            // Backslashes are turned into the platform separator and the trailing one is trimmed,
            // so "" yields the target root itself, and GetFileName then gives its folder name.
            return Path.Combine(theTargetRootDirectoryPath, theRelativePath).Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
        }

        [Fact]
        public void ApplicationsEditionCopiesAndCreatesItsReleaseListIntoAListedProductFolder()
        {
            // The root must exist before a new target path is taken and before its folders are
            // listed at the end.
            Directory.CreateDirectory(PathProvider.Instance.ApplicationsRootDirectoryPath);
            string aTargetRootDirectoryPath = PathProvider.Instance.GetNewApplicationsRootDirectoryPath();
            // The edition id becomes the worker argument of the controller.
            DataCreationController aController = SuiteFixture.CreateController("BasicPacket-ScriptGenerators");

            Assert.True(new EnvironmentCreator(aController).Create(mySourceRootDirectoryPath, aTargetRootDirectoryPath));
            Assert.True(new RootDirectoryCreator(aController).Create(aTargetRootDirectoryPath));
            Assert.True(new ApplicationsEditionDataCreator(aController).Create(mySourceRootDirectoryPath, aTargetRootDirectoryPath));

            foreach (string aFilePath in new[] { "Studio.exe", "Studio.exe.config", @"Data\Xslt\Test.xslt", @"Data\MedicalCases\Bilder\Test.png", @"Data-Pool\Trainings\Test.xml", @"Archive\Trainings\Test.xml" })
                Assert.Equal(aFilePath, File.ReadAllText(TargetPath(aTargetRootDirectoryPath, aFilePath)));
            // Data-User is made in the target even though the source tree has none.
            Assert.True(Directory.Exists(TargetPath(aTargetRootDirectoryPath, "Data-User")));

            // The released products list looks for its folders by this name.
            Assert.Contains(Path.GetFileName(TargetPath(aTargetRootDirectoryPath, "")), Directory.GetDirectories(PathProvider.Instance.ApplicationsRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????").Select(Path.GetFileName));
        }

        [Fact]
        public void StudyServiceGetsItsDataWebConfigurationApplicationAndFavoriteIcon()
        {
            string aIconFilePath = Path.Combine(mySuite.SuiteDirectoryPath, "Sf-Images", "Data", "Documents", "Images", "ProgramIcon-StudyOnline.ico");
            Directory.CreateDirectory(Path.GetDirectoryName(aIconFilePath));
            // The content "ico" lets the last check tell that this very file was copied as
            // favicon.ico.
            File.WriteAllText(aIconFilePath, "ico");
            string aTargetRootDirectoryPath = PathProvider.Instance.GetNewStudyServiceRootDirectoryPath();
            DataCreationController aController = SuiteFixture.CreateController("StudyService");

            Assert.True(new EnvironmentCreator(aController).Create(mySourceRootDirectoryPath, aTargetRootDirectoryPath));
            Assert.True(new StudyServiceEditionDataCreator(aController).Create(mySourceRootDirectoryPath, aTargetRootDirectoryPath, @"ReleaseManager\ReleaseList--StudyService.xml"));
            Assert.True(new StudyServiceWebConfigurationCreator(aController).Create(aTargetRootDirectoryPath));
            Assert.True(new StudyServiceAspNetWebApiConfigurationCreator(aController).Create(aTargetRootDirectoryPath));
            Assert.True(new StudyServiceFavoriteIconCreator(aController).Create(aTargetRootDirectoryPath));

            Assert.Equal(@"Data\MedicalCases\Fallbeispiele.xml", File.ReadAllText(TargetPath(aTargetRootDirectoryPath, @"Data\MedicalCases\Fallbeispiele.xml")));
            Assert.True(Directory.Exists(TargetPath(aTargetRootDirectoryPath, @"Data\Query")));
            // Studio.exe is in the source tree but must not reach the service folder.
            Assert.False(File.Exists(TargetPath(aTargetRootDirectoryPath, "Studio.exe")));
            // Web.config must equal the service configuration copied into the application folder.
            Assert.Equal(File.ReadAllText(mySuite.ApplicationPath("StudyService.dll.config")), File.ReadAllText(TargetPath(aTargetRootDirectoryPath, "Web.config")));
            Assert.Contains("Inherits='TorneNex.SymeLix.StudyOnlineStudyService.StudyApplication'", File.ReadAllText(TargetPath(aTargetRootDirectoryPath, "Global.asax")));
            Assert.Equal("ico", File.ReadAllText(TargetPath(aTargetRootDirectoryPath, "favicon.ico")));
        }
    }
}
