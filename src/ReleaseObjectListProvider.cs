/*
 * Scans the root directories given by PathProvider.Instance for release objects and describes each
 * one as a "ReleaseObject" XElement. ePUB, PDF and XPS books are single files matched by name
 * pattern; application and HTML 4/5 website releases are folders matched the same way. Each
 * element holds the directory path, a product path, a display title and an icon pack URI. Titles
 * combine a timestamp with a size: website and book titles parse the timestamp from the name,
 * while application titles read it from the folder's Configuration.xml through
 * ReleaseConfigurationProvider. A zip file beside a folder changes that folder's size source,
 * title marker and icon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    public class ReleaseObjectListProvider
    {
        /// <summary>
        /// Every get rescans the disk and rebuilds all elements; nothing is cached between calls.
        /// </summary>
        public static IList<XElement> TitleItems
        {
            get
            {
                IList<XElement> aTitleItemList = new List<XElement>();

                AddSingleFileProductsTitleItems(aTitleItemList);
                AddMultiFileProductsTitleItems(aTitleItemList);

                // Sorts descending by the Title string. Titles built from a name timestamp start
                // with "yyyy-MM-dd HH:mm:ss", so among those the newest comes first.
                return aTitleItemList.OrderByDescending(aItem => aItem.Element("Title").Value).ToList();
            }
        }


        /// <summary>
        /// Public overload that only wraps the path in a DirectoryInfo; the icon depends on whether
        /// a zip with the folder's name sits beside it.
        /// </summary>
        public static string GetApplicationsIconImage(string theDirectoryPath)
        {
            return GetApplicationsIconImage(new DirectoryInfo(theDirectoryPath));
        }


        static void AddSingleFileProductsTitleItems(IList<XElement> theTitleItems)
        {
            // Only the ePUB pattern has a trailing "*" before the extension, which admits a
            // "--Name" suffix that GetEpubBookTitle uses as the title text.
            foreach(var aFilePath in Directory.GetFiles(PathProvider.Instance.EpubBooksRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????*.epub"))
            {
                theTitleItems.Add(GetEpubBookTitleItem(new FileInfo(aFilePath)));
            }

            foreach(var aFilePath in Directory.GetFiles(PathProvider.Instance.PdfBooksRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????.pdf"))
            {
                theTitleItems.Add(GetPdfBookTitleItem(new FileInfo(aFilePath)));
            }

            foreach(var aFilePath in Directory.GetFiles(PathProvider.Instance.XpsBooksRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????.xps"))
            {
                theTitleItems.Add(GetXpsBookTitleItem(new FileInfo(aFilePath)));
            }
        }


        static void AddMultiFileProductsTitleItems(IList<XElement> theTitleItems)
        {
            foreach(var aDirectoryPath in Directory.GetDirectories(PathProvider.Instance.ApplicationsRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????"))
            {
                var aDirectoryInfo = new DirectoryInfo(aDirectoryPath);

                // Folders without Configuration.xml are skipped because GetApplicationsTitle loads
                // that file and would throw; website folders get no such check.
                if(File.Exists(aDirectoryInfo.FullName + @"\Configuration.xml"))
                    theTitleItems.Add(GetApplicationsTitleItem(aDirectoryInfo));
            }

            foreach(var aDirectoryPath in Directory.GetDirectories(PathProvider.Instance.Html4WebsitesRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????"))
            {
                var aDirectoryInfo = new DirectoryInfo(aDirectoryPath);

                theTitleItems.Add(GetHtml4WebsiteTitleItem(aDirectoryInfo));
            }

            foreach(var aDirectoryPath in Directory.GetDirectories(PathProvider.Instance.Html5WebsitesRootDirectoryPath, "BraraRio-Dravilix--????-??-??-??????"))
            {
                var aDirectoryInfo = new DirectoryInfo(aDirectoryPath);

                theTitleItems.Add(GetHtml5WebsiteTitleItem(aDirectoryInfo));
            }
        }


        static XElement GetApplicationsTitleItem(DirectoryInfo theDirectoryInfo)
        {
            // ZipFilePath is always written with the computed sibling path, whether or not that
            // zip exists.
            var aTitleItem = new XElement("ReleaseObject");
            aTitleItem.Add(new XElement("DirectoryPath", GetDirectoryPath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("ZipFilePath", GetZipFilePath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("Title", GetApplicationsTitle(theDirectoryInfo)));
            aTitleItem.Add(new XElement("IconImage", GetApplicationsIconImage(theDirectoryInfo)));
           
            return aTitleItem;
        }


        static XElement GetPdfBookTitleItem(FileInfo theFileInfo)
        {
            var aTitleItem = new XElement("ReleaseObject");
            // For books DirectoryPath is the folder containing the file, not a per-release folder.
            aTitleItem.Add(new XElement("DirectoryPath", theFileInfo.Directory.FullName));
            aTitleItem.Add(new XElement("PdfFilePath", theFileInfo.FullName));
            aTitleItem.Add(new XElement("Title", GetPdfBookTitle(theFileInfo)));
            aTitleItem.Add(new XElement("IconImage", @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductPdfIcon.png"));

            return aTitleItem;
        }


        static XElement GetEpubBookTitleItem(FileInfo theFileInfo)
        {
            var aTitleItem = new XElement("ReleaseObject");
            aTitleItem.Add(new XElement("DirectoryPath", theFileInfo.Directory.FullName));
            aTitleItem.Add(new XElement("EpubFilePath", theFileInfo.FullName));
            aTitleItem.Add(new XElement("Title", GetEpubBookTitle(theFileInfo)));
            aTitleItem.Add(new XElement("IconImage", @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductEpubIcon.png"));

            return aTitleItem;
        }


        static XElement GetXpsBookTitleItem(FileInfo theFileInfo)
        {
            var aTitleItem = new XElement("ReleaseObject");
            aTitleItem.Add(new XElement("DirectoryPath", theFileInfo.Directory.FullName));
            aTitleItem.Add(new XElement("XpsFilePath", theFileInfo.FullName));
            aTitleItem.Add(new XElement("Title", GetXpsBookTitle(theFileInfo)));
            aTitleItem.Add(new XElement("IconImage", @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductXpsIcon.png"));

            return aTitleItem;
        }


        static XElement GetHtml4WebsiteTitleItem(DirectoryInfo theDirectoryInfo)
        {
            var aTitleItem = new XElement("ReleaseObject");
            aTitleItem.Add(new XElement("DirectoryPath", GetDirectoryPath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("ZipFilePath", GetZipFilePath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("Title", GetHtml4WebsiteTitle(theDirectoryInfo)));
            aTitleItem.Add(new XElement("IconImage", GetHtml4WebsiteIconImage(theDirectoryInfo)));

            return aTitleItem;
        }


        static XElement GetHtml5WebsiteTitleItem(DirectoryInfo theDirectoryInfo)
        {
            var aTitleItem = new XElement("ReleaseObject");
            aTitleItem.Add(new XElement("DirectoryPath", GetDirectoryPath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("ZipFilePath", GetZipFilePath(theDirectoryInfo)));
            aTitleItem.Add(new XElement("Title", GetHtml5WebsiteTitle(theDirectoryInfo)));
            aTitleItem.Add(new XElement("IconImage", GetHtml5WebsiteIconImage(theDirectoryInfo)));

            return aTitleItem;
        }


        static string GetDirectoryPath(DirectoryInfo theDirectoryInfo)
        {
            return theDirectoryInfo.FullName;
        }


        static string GetProcuctFilePath(DirectoryInfo theDirectoryInfo, string theProcuctExtension)
        {
            // Builds a sibling path from the folder's name, e.g. folder "...\Apps\R1" with "zip"
            // gives "...\Apps\R1.zip".
            return theDirectoryInfo.Parent.FullName + @"\" + theDirectoryInfo.Name + "." + theProcuctExtension;
        }

        static string GetZipFilePath(DirectoryInfo theDirectoryInfo)
        {
            return GetProcuctFilePath(theDirectoryInfo, "zip");
        }


        static string GetHtmFilePath(DirectoryInfo theDirectoryInfo)
        {
            return GetProcuctFilePath(theDirectoryInfo, "htm");
        }


        static string GetPdfFilePath(DirectoryInfo theDirectoryInfo)
        {
            return GetProcuctFilePath(theDirectoryInfo, "pdf");
        }


        static string GetXpsFilePath(DirectoryInfo theDirectoryInfo)
        {
            return GetProcuctFilePath(theDirectoryInfo, "xps");
        }


        static string GetApplicationsTitle(DirectoryInfo theDirectoryInfo)
        {
            var aReleaseConfigurationProvider = new ReleaseConfigurationProvider(theDirectoryInfo);

            // Yields "<Date> <Time> - <ProductName> (<size>)", with "ZIP-Archiv, " placed before
            // the size only when the sibling zip exists; the size then comes from the zip, not the
            // folder.
            return aReleaseConfigurationProvider.ReleaseDate + " " + aReleaseConfigurationProvider.ReleaseTime + " - " + aReleaseConfigurationProvider.ReleaseEdition + " (" + (File.Exists(GetZipFilePath(theDirectoryInfo)) ? "ZIP-Archiv, " : "") + DataSizeConverter.Convert(GetObjectSize(theDirectoryInfo)) + ")";
        }


        static string GetHtml4WebsiteTitle(DirectoryInfo theDirectoryInfo)
        {
            return GetHtmlWebsiteTitle(theDirectoryInfo, "4.01");
        }


        static string GetHtml5WebsiteTitle(DirectoryInfo theDirectoryInfo)
        {
            return GetHtmlWebsiteTitle(theDirectoryInfo, "5");
        }


        static string GetHtmlWebsiteTitle(DirectoryInfo theDirectoryInfo, string theHtmlVersion)
        {
            // The part after the first "--" must be exactly "yyyy-MM-dd-HHmmss" in invariant
            // culture, otherwise ParseExact throws FormatException and the whole TitleItems call
            // fails.
            var aReleaseDateTime = DateTime.ParseExact(theDirectoryInfo.Name.Split(new[] { "--" }, StringSplitOptions.None)[1], "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture);

            return aReleaseDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + @" - HTML " + theHtmlVersion + " Website (" + (File.Exists(GetZipFilePath(theDirectoryInfo)) ? "ZIP-Archiv, " : "") + DataSizeConverter.Convert(GetObjectSize(theDirectoryInfo)) + ")";
        }


        static string GetPdfBookTitle(FileInfo theFileInfo)
        {
            // After the split the second part still ends in ".pdf", which is removed before
            // parsing.
            var aReleaseDateTime = DateTime.ParseExact(theFileInfo.Name.Split(new[] { "--" }, StringSplitOptions.None)[1].Replace(".pdf", ""), "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture);

            return aReleaseDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + @" - PDF-Handbuch (" + DataSizeConverter.Convert(GetObjectSize(theFileInfo)) + ")";
        }


        static string GetXpsBookTitle(FileInfo theFileInfo)
        {
            var aReleaseDateTime = DateTime.ParseExact(theFileInfo.Name.Split(new[] { "--" }, StringSplitOptions.None)[1].Replace(".xps", ""), "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture);

            return aReleaseDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + @" - XPS-Handbuch (" + DataSizeConverter.Convert(GetObjectSize(theFileInfo)) + ")";
        }


        static string GetEpubBookTitle(FileInfo theFileInfo)
        {
            var aReleaseDateTime = DateTime.ParseExact(theFileInfo.Name.Split(new[] { "--" }, StringSplitOptions.None)[1].Replace(".epub", ""), "yyyy-MM-dd-HHmmss", CultureInfo.InvariantCulture);
            // Splitting again without the extension gives three parts when a "--Name" suffix
            // follows the timestamp; that suffix becomes the title, and any other count falls back
            // to "ePUB-Handbuch".
            var aFileNameParts = theFileInfo.Name.Replace(".epub", "").Split(new[] { "--" }, StringSplitOptions.None);

            return aReleaseDateTime.ToString("yyyy-MM-dd") + " " + aReleaseDateTime.ToString("HH:mm:ss") + " - " + (aFileNameParts.Length == 3 ? aFileNameParts[2] : "ePUB-Handbuch") + @" (ePUB-Dokument, " + DataSizeConverter.Convert(GetObjectSize(theFileInfo)) + ")";
        }


        static string GetApplicationsIconImage(DirectoryInfo theDirectoryInfo)
        {
            // A sibling zip takes precedence over the folder type, matching the size source chosen
            // in GetObjectSize.
            if(File.Exists(GetZipFilePath(theDirectoryInfo)))
                return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductZipIcon.png";

            return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductApplicationsIcon.png";
        }


        static string GetHtml4WebsiteIconImage(DirectoryInfo theDirectoryInfo)
        {
            if(File.Exists(GetZipFilePath(theDirectoryInfo)))
                return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductZipIcon.png";

            return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductHtml4WebsiteIcon.png";
        }


        static string GetHtml5WebsiteIconImage(DirectoryInfo theDirectoryInfo)
        {
            if(File.Exists(GetZipFilePath(theDirectoryInfo)))
                return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductZipIcon.png";

            return @"pack://siteoforigin:,,,/Data/Images/FactoryStudio/ProductHtml5WebsiteIcon.png";
        }


        static long GetObjectSize(DirectoryInfo theDirectoryInfo)
        {
            // The zip's length is used when it exists, so a zipped release reports the archive
            // size rather than the unpacked folder.
            if(File.Exists(GetZipFilePath(theDirectoryInfo)))
                return GetReleaseFileSize(GetZipFilePath(theDirectoryInfo));

            return GetReleaseDirectorySize(theDirectoryInfo);
        }


        static long GetObjectSize(FileInfo theFileInfo)
        {
            return GetReleaseFileSize(theFileInfo.FullName);
        }


        static long GetReleaseFileSize(string aFilePath)
        {
            return new FileInfo(aFilePath).Length;
        }


        /// <summary>
        /// Sums every file in all subfolders; an empty tree gives 0, and files of 100 and 250 bytes
        /// in different subfolders give 350.
        /// </summary>
        static long GetReleaseDirectorySize(DirectoryInfo theDirectoryInfo)
        {
            long aDirectorySize = 0;

            foreach(var aFileInfo in theDirectoryInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                aDirectorySize += aFileInfo.Length;
            }

            return aDirectorySize;
        }
    }
}
