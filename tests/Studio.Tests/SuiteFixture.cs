using System;
using System.IO;
using Xunit;

namespace TorneNex.SymeLix.Tests
{
    /// <summary>
    /// Lays out a suite as the program finds it on Windows: Suite\Applications\Studio holds the
    /// shipped Configuration.xml, Data and Archive (from the test output) plus the test data, beside
    /// Suite\Sf-Images and Suite\Sf-Pictures. The providers are singletons that read the current
    /// directory once, so it is set before any test runs and all tests share one collection.
    /// </summary>
    public class SuiteFixture
    {
        public string SuiteDirectoryPath { get; }

        public string ApplicationDirectoryPath { get; }

        public SuiteFixture()
        {
            string aOutputDirectoryPath = AppDomain.CurrentDomain.BaseDirectory;
            SuiteDirectoryPath = Path.Combine(Path.GetTempPath(), "Studio-Tests-" + Guid.NewGuid().ToString("N"), "Suite");
            ApplicationDirectoryPath = Path.Combine(SuiteDirectoryPath, "Applications", "Studio");

            Directory.CreateDirectory(ApplicationDirectoryPath);
            Directory.CreateDirectory(Path.Combine(SuiteDirectoryPath, "Sf-Images"));
            Directory.CreateDirectory(Path.Combine(SuiteDirectoryPath, "Sf-Pictures"));

            File.Copy(Path.Combine(aOutputDirectoryPath, "Configuration.xml"), Path.Combine(ApplicationDirectoryPath, "Configuration.xml"));
            CopyDirectory(Path.Combine(aOutputDirectoryPath, "Data"), Path.Combine(ApplicationDirectoryPath, "Data"));
            CopyDirectory(Path.Combine(aOutputDirectoryPath, "Archive"), Path.Combine(ApplicationDirectoryPath, "Archive"));
            if (Directory.Exists(Path.Combine(aOutputDirectoryPath, "TestData")))
                CopyDirectory(Path.Combine(aOutputDirectoryPath, "TestData"), SuiteDirectoryPath);

            Directory.SetCurrentDirectory(ApplicationDirectoryPath);
        }

        /// <summary>
        /// The path of a file below the application folder, from its backslash path as the code names it.
        /// </summary>
        public string ApplicationPath(string theRelativePath)
        {
            return Path.Combine(ApplicationDirectoryPath, theRelativePath.Replace('\\', Path.DirectorySeparatorChar));
        }

        public static void CopyDirectory(string theSourceDirectoryPath, string theTargetDirectoryPath)
        {
            Directory.CreateDirectory(theTargetDirectoryPath);
            foreach (string aFilePath in Directory.GetFiles(theSourceDirectoryPath))
                File.Copy(aFilePath, Path.Combine(theTargetDirectoryPath, Path.GetFileName(aFilePath)), true);
            foreach (string aDirectoryPath in Directory.GetDirectories(theSourceDirectoryPath))
                CopyDirectory(aDirectoryPath, Path.Combine(theTargetDirectoryPath, Path.GetFileName(aDirectoryPath)));
        }
    }

    [CollectionDefinition("Suite")]
    public class SuiteCollection : ICollectionFixture<SuiteFixture>
    {
    }
}
