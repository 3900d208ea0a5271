using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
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
            CopyDirectory(Path.Combine(aOutputDirectoryPath, "Data-Pool"), Path.Combine(ApplicationDirectoryPath, "Data-Pool"));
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

        /// <summary>
        /// A creator run's controller as the window's run host makes it, without running a worker: the
        /// creators' progress reports go straight to the worker's (unhandled) ProgressChanged.
        /// </summary>
        public static DataCreationController CreateController(object theArgument = null, string theCreatorDisplayTitle = null)
        {
            return new DataCreationController(new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true }, new DoWorkEventArgs(theArgument), theCreatorDisplayTitle);
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int symlink(string theTargetPath, string theLinkPath);

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int unlink(string theLinkPath);

        /// <summary>
        /// Mono maps the code's backslash paths when they are absolute, but File.Exists and
        /// Directory.GetFiles take a relative one such as Data\Procedures\Text literally: while the
        /// returned object lives, a link of that literal name in the application folder (made by
        /// libc, which Mono's path mapping leaves alone) stands in for Windows.
        /// </summary>
        public IDisposable LinkWindowsNames(params string[] theRelativePaths)
        {
            string[] aLinkPaths = theRelativePaths.Select(aPath => Path.Combine(ApplicationDirectoryPath, aPath)).ToArray();
            for (int i = 0; i < theRelativePaths.Length; i++) symlink(ApplicationPath(theRelativePaths[i]), aLinkPaths[i]);
            return new Links(aLinkPaths);
        }

        private sealed class Links : IDisposable
        {
            private readonly string[] myLinkPaths;

            public Links(string[] theLinkPaths)
            {
                myLinkPaths = theLinkPaths;
            }

            public void Dispose()
            {
                foreach (string aLinkPath in myLinkPaths) unlink(aLinkPath);
            }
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
