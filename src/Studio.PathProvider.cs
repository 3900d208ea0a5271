/*
 * Resolves file-system locations for the application from Configuration.xml in the application
 * root and from the hosting environment. A lazily created singleton loads that file once in its
 * constructor. Every path property computes its result anew on each read, mostly through
 * GetRootDirectoryPath, which tries the configured paths before falling back. Executable paths
 * come from their own configuration elements, and some have environment-variable defaults. The
 * GetNew methods append a timestamped subdirectory name to a product root but create nothing;
 * errors are rethrown as GarbeLor.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace TorneNex.SymeLix
{
    public class PathProvider
    {
        /// <summary>
        /// Set once by Instance; every caller going through it shares one loaded configuration.
        /// </summary>
        private static PathProvider myInstance;

        /// <summary>
        /// The parsed Configuration.xml. It is null only until LoadData succeeds and is never
        /// reloaded afterwards.
        /// </summary>
        private XElement myData = null;

        /// <summary>
        /// LoadData reads ApplicationRootDirectoryPath, which does not touch myData, so that
        /// property works before the configuration is loaded.
        /// </summary>
        private PathProvider()
        {
            LoadData();
        }

        public static PathProvider Instance
        {
            get
            {
                // A failed load leaves myInstance null, so the next access tries to load again.
                if (myInstance == null)
                    myInstance = new PathProvider();
                return myInstance;
            }
        }

        public string ApplicationRootDirectoryPath
        {
            get
            {
                // The result is not cached. Outside hosting it follows the current working
                // directory, so changing that directory later changes every path derived from it.
                return FindApplicationRootDirectoryPath();
            }
        }

        public string ApplicationRootParentDirectoryPath
        {
            get
            {
                // DirectoryInfo.Parent is null at a drive root, so this property needs the
                // application root to have a parent directory.
                return new DirectoryInfo(FindApplicationRootDirectoryPath()).Parent.FullName;
            }
        }

        public string ApplicationsRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("Applications");
            }
        }

        public string ArticleListsRootDirectoryPath
        {
            get
            {
                // ArticleLists, Tests, UserExercises and UserTrainings are the only roots here
                // that return C:\temp when their configured directories are missing, instead of
                // throwing.
                return GetRootDirectoryPath("ArticleLists", theFallbackDirectoryPath: @"C:\temp");
            }
        }

        public string ClipartsDirectoryPath
        {
            get
            {
                return GetClipartsDirectoryPath();
            }
        }

        public string CompareExecutableDirectoryPath
        {
            get
            {
                // This evaluates the full compare lookup first, so it throws whenever
                // CompareExecutableFilePath throws.
                return new FileInfo(CompareExecutableFilePath).DirectoryName;
            }
        }

        public string CompareExecutableFilePath
        {
            get
            {
                return GetCompareExecutableFilePath();
            }
        }

        public string CssBooksRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("CssBooks");
            }
        }

        public string EpubBooksRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("EpubBooks");
            }
        }

        public string FactoryDataRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("FactoryData");
            }
        }

        public string GhostXpsExecutableFilePath
        {
            get
            {
                return GetGhostXpsExecutableFilePath();
            }
        }

        public string Html4WebsitesRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("Html4Websites");
            }
        }

        public string Html5WebsitesRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("Html5Websites");
            }
        }

        public string IconsDirectoryPath
        {
            get
            {
                return GetIconsDirectoryPath();
            }
        }

        public string ImagesRootDirectoryPath
        {
            get
            {
                // When hosted, the result is the relative path "..\Sf-Images", which is not
                // resolved against any directory.
                return FindImagesRootDirectoryPath();
            }
        }

        public string JavaExecutableDirectoryPath
        {
            get
            {
                return new FileInfo(JavaExecutableFilePath).DirectoryName;
            }
        }

        public string JavaExecutableFilePath
        {
            get
            {
                return GetJavaExecutableFilePath();
            }
        }

        public string InternetBrowserExecutableFilePath
        {
            get
            {
                return GetInternetBrowserExecutableFilePath();
            }
        }

        public string PdfBooksRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("PdfBooks");
            }
        }

        public string PicturesRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("Pictures");
            }
        }

        public string ProductRawDataRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("ProductRawData");
            }
        }

        public string ReleaseArtefactsRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("ReleaseArtefacts");
            }
        }

        public string SourceCodeRootDirectoryPath
        {
            get
            {
                // This path is not configurable: it is the SourceCode folder next to the
                // application root, so C:\Apps\Bin gives C:\Apps\SourceCode.
                return new DirectoryInfo(ApplicationRootDirectoryPath).Parent.FullName + @"\SourceCode";
            }
        }

        public string StudyTestServiceRootDirectoryPath
        {
            get
            {
                return GetStudyTestServiceRootDirectoryPath();
            }
        }

        public string StudyServiceRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("StudyService");
            }
        }

        public string TestsRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("Tests", theFallbackDirectoryPath: @"C:\temp");
            }
        }

        public string TrainingBooksRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("TrainingBooks");
            }
        }

        public string UserExercisesRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("UserExercises", theFallbackDirectoryPath: @"C:\temp");
            }
        }

        public string UserTrainingsRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("UserTrainings", theFallbackDirectoryPath: @"C:\temp");
            }
        }

        public string WeasyPrintExecutableDirectoryPath
        {
            get
            {
                // The WeasyPrint file path is evaluated first, so this property throws in the same
                // cases as that lookup.
                return new FileInfo(WeasyPrintExecutableFilePath).DirectoryName;
            }
        }

        public string WeasyPrintExecutableFilePath
        {
            get
            {
                return GetWeasyPrintExecutableFilePath();
            }
        }

        public string XmlEncodingRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("XmlEncoding");
            }
        }

        public string XpsBooksRootDirectoryPath
        {
            get
            {
                return GetRootDirectoryPath("XpsBooks");
            }
        }

        public string GetNewApplicationsRootDirectoryPath()
        {
            // Only the path string is built; the directory is not created, and the root lookup can
            // throw as described for GetRootDirectoryPath.
            return GetNewProductRootDirectoryPath(ApplicationsRootDirectoryPath);
        }

        public string GetNewStudyServiceRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(StudyServiceRootDirectoryPath);
        }

        public string GetNewCssBookRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(CssBooksRootDirectoryPath);
        }

        public string GetNewPdfBookRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(PdfBooksRootDirectoryPath);
        }

        public string GetNewEpubBookRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(EpubBooksRootDirectoryPath);
        }

        public string GetNewHtml4WebsiteRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(Html4WebsitesRootDirectoryPath);
        }

        public string GetNewHtml5WebsiteRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(Html5WebsitesRootDirectoryPath);
        }

        public string GetNewTrainingBooksRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(TrainingBooksRootDirectoryPath);
        }

        public string GetNewXpsBookRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(XpsBooksRootDirectoryPath);
        }

        public string GetNewXmlEncodingRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(XmlEncodingRootDirectoryPath);
        }

        public string GetNewProductRawDataRootDirectoryPath()
        {
            return GetNewProductRootDirectoryPath(ProductRawDataRootDirectoryPath);
        }

        private string FindApplicationRootDirectoryPath()
        {
            try
            {
                // The trailing backslash is trimmed so that the later "{0}\..." formats do not
                // produce a doubled separator.
                if (HostingEnvironment.IsHosted)
                    return HostingEnvironment.ApplicationPhysicalPath.TrimEnd(new[] { '\\' });
                // Outside hosting, the root is the process's current working directory.
                return new DirectoryInfo(".").FullName;
            }
            catch (Exception e)
            {
                throw new GarbeLor("Find application root directory failed.", e);
            }
        }

        private string FindImagesRootDirectoryPath()
        {
            try
            {
                // Checked before the configuration lookup, so a hosted process never reads an
                // Images entry.
                if (HostingEnvironment.IsHosted)
                    return @"..\Sf-Images";
                return GetRootDirectoryPath("Images");
            }
            catch (Exception e)
            {
                throw new GarbeLor("Find images root directory failed.", e);
            }
        }

        /// <summary>
        /// Format of yyyy-MM-dd-HHmmss
        /// </summary>
        private string GetNewProductRootDirectoryPath(string theProductRootDirectoryPath)
        {
            // Uses local time at one-second resolution, so two calls within the same second return
            // the same path.
            return string.Format(@"{0}\BraraRio-Dravilix--{1}", theProductRootDirectoryPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss"));
        }

        /// <summary>
        /// Resolves a root by trying, in order: the default Sf-&lt;id&gt; path when no Result has
        /// this Id, an existing RootDirectoryPath, the DirectoryName two levels above the root, the
        /// DirectoryName on its own, and finally the fallback. Every Result element needs an Id
        /// attribute, or the lookup throws.
        /// </summary>
        private string GetRootDirectoryPath(string theId, string theFallbackDirectoryPath = null)
        {
            try
            {
                // Use default directory
                if (myData.Element("PathProvider").Elements("Result").Where(aResult => aResult.Attribute("Id").Value == theId).Count() == 0)
                {
                    // Returned without checking that it exists. Example: root C:\Apps\Studio\Bin
                    // and id "Pictures" give C:\Apps\Sf-Pictures.
                    return new DirectoryInfo(string.Format(@"{0}\..\..\Sf-{1}", ApplicationRootDirectoryPath, theId)).FullName;
                }

                // Use local root directory path if exists
                var aDirectoryPaths = myData.Element("PathProvider").Elements("Result")
                    .Where(aResult => aResult.Attribute("Id").Value == theId && aResult.Attribute("RootDirectoryPath") != null).ToList();
                // Taken only when exactly one such entry exists; the value is returned as written,
                // without normalization.
                if (aDirectoryPaths.Count() == 1 && Directory.Exists(aDirectoryPaths[0].Attribute("RootDirectoryPath").Value))
                {
                    return aDirectoryPaths[0].Attribute("RootDirectoryPath").Value;
                }

                // Single requires exactly one entry with this Id and a DirectoryName, and throws
                // for none or several. It also throws when the only entry has a RootDirectoryPath
                // whose directory is missing.
                var aResultConfiguration = myData.Element("PathProvider").Elements("Result")
                    .Where(aResult => aResult.Attribute("Id").Value == theId && aResult.Attribute("DirectoryName") != null).Single();

                // Use directory name in application parent directory
                var aDirectoryPath = new DirectoryInfo(string.Format(@"{0}\..\..\{1}", ApplicationRootDirectoryPath, aResultConfiguration.Attribute("DirectoryName").Value)).FullName;
                if (Directory.Exists(aDirectoryPath))
                {
                    return aDirectoryPath;
                }

                // Use highest priorized directory name
                aDirectoryPath = new DirectoryInfo(aResultConfiguration.Attribute("DirectoryName").Value).FullName;
                // A relative DirectoryName was just resolved against the current working
                // directory; an absolute one is kept as it is.
                if (Directory.Exists(aDirectoryPath))
                {
                    return aDirectoryPath;
                }

                // Use fallback directory path
                if(theFallbackDirectoryPath != null)
                {
                    return theFallbackDirectoryPath;
                }

                // This is caught by the handler below and rethrown as GarbeLor naming the Id.
                throw new ArgumentOutOfRangeException(string.Format("Configured result directory '{0}' does not exist.", aDirectoryPath));
            }
            catch (Exception e)
            {
                // Every failure inside, including Single and missing attributes, reaches the
                // caller as GarbeLor with the original exception inside.
                throw new GarbeLor(string.Format("Get '{0}' root directory path failed.", theId), e);
            }
        }

        private string GetIconsDirectoryPath()
        {
            // When hosted, icons sit directly under the application root; otherwise they sit under
            // the images root, which itself depends on configuration.
            if (HostingEnvironment.IsHosted)
                return string.Format(@"{0}\Icons", Instance.ApplicationRootDirectoryPath);
            return string.Format(@"{0}\Data\Icons\Images", Instance.ImagesRootDirectoryPath);
        }

        /// <summary>
        /// Uses the same split as icons: Cliparts under the root when hosted, Data\Cliparts\Images
        /// under the images root otherwise.
        /// </summary>
        private string GetClipartsDirectoryPath()
        {
            if (HostingEnvironment.IsHosted)
                return string.Format(@"{0}\Cliparts", Instance.ApplicationRootDirectoryPath);
            return string.Format(@"{0}\Data\Cliparts\Images", Instance.ImagesRootDirectoryPath);
        }

        private string GetGhostXpsExecutableFilePath()
        {
            // A fixed location under the application root that is not read from Configuration.xml.
            return string.Format(@"{0}\GhostXPS\gxpswin64.exe", Instance.ApplicationRootDirectoryPath);
        }

        private string GetJavaExecutableFilePath()
        {
            // With no JavaExecutable element, the path falls back to JAVA_HOME. If that variable
            // is unset, ExpandEnvironmentVariables leaves the %JAVA_HOME% token in the path.
            if (myData.Element("PathProvider").Element("JavaExecutable") == null)
                return Environment.ExpandEnvironmentVariables(@"%JAVA_HOME%\bin\java.exe");
            // An element that is present without FilePath throws rather than using the default.
            if (myData.Element("PathProvider").Element("JavaExecutable").Attribute("FilePath") != null)
                return myData.Element("PathProvider").Element("JavaExecutable").Attribute("FilePath").Value;
            throw new GarbeLor("Get java executable file path failed.");
        }

        private string GetWeasyPrintExecutableFilePath()
        {
            // Unlike the Java and browser lookups, WeasyPrint has no default: both the element and
            // its FilePath are required.
            if (myData.Element("PathProvider").Element("WeasyPrintExecutable") == null)
                throw new GarbeLor("Get weasyprint executable file path failed.");
            if (myData.Element("PathProvider").Element("WeasyPrintExecutable").Attribute("FilePath") == null)
                throw new GarbeLor("Get weasyprint executable file path failed.");

            return myData.Element("PathProvider").Element("WeasyPrintExecutable").Attribute("FilePath").Value;
        }

        private string GetInternetBrowserExecutableFilePath()
        {
            // The default path is built from the HOMEDRIVE environment variable.
            if (myData.Element("PathProvider").Element("InternetBrowserExecutable") == null)
                return Environment.ExpandEnvironmentVariables(@"%HOMEDRIVE%\Program Files\Internet Explorer\iexplore.exe");
            if (myData.Element("PathProvider").Element("InternetBrowserExecutable").Attribute("FilePath") != null)
                return myData.Element("PathProvider").Element("InternetBrowserExecutable").Attribute("FilePath").Value;
            throw new GarbeLor("Get internet browser executable file path failed.");
        }

        private string GetCompareExecutableFilePath()
        {
            // CompareExecutable has no default and must exist, because Attribute is called on the
            // element directly.
            if (myData.Element("PathProvider").Element("CompareExecutable").Attribute("FilePath") != null)
                return myData.Element("PathProvider").Element("CompareExecutable").Attribute("FilePath").Value;
            throw new GarbeLor("Get compare executable file path failed.");
        }

        private string GetStudyTestServiceRootDirectoryPath()
        {
            // A fixed path that ignores both Configuration.xml and the application root.
            return string.Format(@"D:\RkSuite-StudyTestService");
        }

        private void LoadData()
        {
            // Configuration.xml is read from the application root as it resolves at construction
            // time.
            var aConfigurationFilePath = string.Format(@"{0}\Configuration.xml", ApplicationRootDirectoryPath);
            try
            {
                // The root element must contain a PathProvider child, because every lookup reads
                // from it.
                myData = XElement.Load(aConfigurationFilePath);
            }
            catch (Exception e)
            {
                throw new GarbeLor(string.Format("Load Path Provider data file '{0}' failed.", aConfigurationFilePath), e);
            }
        }
    }
}
