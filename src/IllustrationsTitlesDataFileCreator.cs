/*
 * Builds an XML catalogue of illustrations from the images used in XHTML documents and saves it
 * with a stylesheet processing instruction. Create runs three steps in order: collect document
 * paths under the image root directories, turn qualifying img tags into Illustration items, then
 * wrap the items, sorted by title, into a document and save it. Items are merged by title, so an
 * image used in several documents becomes one item with several references. Failures are logged
 * and set the controller's shared Cancel flag rather than being thrown out of Create.
 */
namespace TorneNex.SymeLix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Windows.Media.Imaging;


    public class IllustrationsTitlesDataFileCreator : ProductDataCreator
    {
        public IllustrationsTitlesDataFileCreator(DataCreationController theController) : base(theController)
        {
        }

        /// <summary>
        /// Returns false whenever the controller's Cancel flag is set after the step, including
        /// when an earlier step had already set it, because the flag is only read here.
        /// </summary>
        public Boolean Create()
        {
            this.ProtocolTaskStart("Create Illustrations Titles Data File");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Illustrations Titles Data File");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        /// <summary>
        /// Any exception from the three steps, such as the one thrown for an incompletely specified
        /// img tag, skips the remaining steps, including saving.
        /// </summary>
        private void CreateTaskArtefacts()
        {
            try
            {
                var items = this.GetIllustrationsItems();
                var document = this.GetIllustrationsItemsDocument(items);
                this.SaveIllustrationsItemsDocument(document);
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(string.Format("- create illustrations titles data file failed:{0}", this.ConcatenateExceptionMessages(exception)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private IList<XElement> GetIllustrationsItems()
        {
            // Each returned name is expected to start with the images root path, which
            // GetDocumentFilePaths strips off.
            var imageRootDirectoryNames = IllustrationsProvider.Instance.GetImagesRootDirectoryNames();
            this.ProtocolMajorAction(string.Format("- get {0}'D document root directories", imageRootDirectoryNames.Length.ToString()));

            var documentFilePathes = this.GetDocumentFilePaths(imageRootDirectoryNames);
            this.ProtocolMajorAction(string.Format("- get {0}'D document file names", documentFilePathes.Count.ToString()));

            var items = this.GetIllustrationsItems(documentFilePathes);
            this.ProtocolMajorAction(string.Format("- get {0}'D illustration items", items.Count.ToString()));

            return items;
        }

        /// <summary>
        /// Items are keyed by the img title attribute. The first occurrence of a title builds the
        /// full item, including attributes and metadata, from that tag. Later occurrences only add
        /// a Reference, so their src and alt values are ignored. Dictionary order is not relied on,
        /// because the document step sorts by title.
        /// </summary>
        private IList<XElement> GetIllustrationsItems(IList<String> theDocumentFilePaths)
        {
            var illustrations = new Dictionary<String, XElement>();

            foreach (var filePath in theDocumentFilePaths)
            {
                var document = XhtmlDocumentProvider.LoadDocument(filePath);
                foreach (var image in document.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "img"))
                {
                    if (this.IsIllustrationSpecified(image))
                    {
                        if (illustrations.ContainsKey(image.Attribute("title").Value))
                        {
                            // This reference takes its title from the already loaded document,
                            // while the first reference, built in GetIllustrationReferences, reads
                            // it again by file path.
                            illustrations[image.Attribute("title").Value].Element("References").Add(
                                new XElement("Reference",
                                    new XElement("Title", XhtmlDocumentProvider.GetDocumentTitle(document)),
                                    new XElement("FilePath", filePath)));
                        }
                        else
                        {
                            illustrations.Add(image.Attribute("title").Value, this.GetIllustrationItem(image, filePath));
                        }
                    }
                }
            }

            return illustrations.Values.ToList();
        }

        /// <summary>
        /// A src starting with "pack:" is excluded before the completeness check, so such a tag may
        /// lack title or alt. A tag whose title, src and alt are all "xx" is treated as a
        /// placeholder and skipped.
        /// </summary>
        private Boolean IsIllustrationSpecified(XElement theImageTag)
        {
            if (theImageTag.Attribute("src") != null)
            {
                if (theImageTag.Attribute("src").Value.StartsWith("pack:"))
                {
                    return false;
                }
            }

            if (theImageTag.Attribute("title") == null || theImageTag.Attribute("src") == null || theImageTag.Attribute("alt") == null)
            {
                // This exception is not caught in the collecting loop, so one incomplete tag
                // aborts the whole task through the catch in CreateTaskArtefacts.
                throw new GarbeLor(string.Format("Image tag '{0}' not full specified. Action 'Is Illustration Specified' failed.", theImageTag.ToString()));
            }

            if (theImageTag.Attribute("title").Value == "xx" && theImageTag.Attribute("src").Value == "xx" && theImageTag.Attribute("alt").Value == "xx")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attributes and references must be added before metadata, because
        /// GetIllustrationMetaData's log messages read the FilePath attribute and the first
        /// FilePath descendant, which lives in References.
        /// </summary>
        private XElement GetIllustrationItem(XElement theImageTag, String theDocumentFilePath)
        {
            var item = new XElement("Illustration");
            this.GetIllustrationAttributes(theImageTag, item);

            this.GetIllustrationReferences(theDocumentFilePath, item);
            this.GetIllustrationMetaData(theImageTag, item);

            return item;
        }

        /// <summary>
        /// A missing image file is only logged and leaves Cancel untouched. An exception while
        /// reading the image sets Cancel, but the item is still kept without a MetaData element.
        /// </summary>
        private void GetIllustrationMetaData(XElement theImageTag, XElement theItem)
        {
            try
            {
                // The src prefix is removed and the remainder is appended directly to the images
                // root path.
                var imageFilePath = string.Format("{0}{1}", PathProvider.Instance.ImagesRootDirectoryPath,
                    theImageTag.Attribute("src").Value.Replace("..\\..\\..\\..\\..\\Sf-Images", ""));
                if (File.Exists(imageFilePath))
                {
                    theItem.Add(this.CreateIllustrationMetaData(imageFilePath));
                    if (imageFilePath.EndsWith("PhotoMissing.png"))
                    {
                        this.ProtocolNormalAction(string.Format("- warning: image file '{0}' used by document file '{1}' indicates missing photo",
                            theItem.Attribute("FilePath").Value,
                            theItem.Descendants("FilePath").First().Value));
                    }
                }
                else
                {
                    this.ProtocolNormalAction(string.Format("- get illustrations meta data from image file '{0}' used by document file '{1}' failed: image file not found",
                        theItem.Attribute("FilePath").Value,
                        theItem.Descendants("FilePath").First().Value));
                }
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(string.Format("- get illustrations meta data from image file '{0}' used by document file '{1}' failed: ({2})",
                    theItem.Attribute("FilePath").Value,
                    theItem.Descendants("FilePath").First().Value,
                    exception.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        /// <summary>
        /// WPF sizes are in device-independent units of 1/96 inch, so multiplying by 2.54/96 gives
        /// centimetres. For example, a width of 960 becomes 960 × 2.54 / 96 = 25.40. "F2" formats
        /// with two decimals using the current culture's separator.
        /// </summary>
        private XElement CreateIllustrationMetaData(String aImageFilePath)
        {
            var metaData = new XElement("MetaData");
            var bitmapImage = BitmapFrame.Create(new Uri(aImageFilePath, UriKind.Absolute));
            metaData.Add(new XElement("NumberOfPixel-X", bitmapImage.PixelWidth.ToString()));
            metaData.Add(new XElement("NumberOfPixel-Y", bitmapImage.PixelHeight.ToString()));
            metaData.Add(new XElement("Width", (bitmapImage.Width * 2.54 / 96.0).ToString("F2")));
            metaData.Add(new XElement("Height", (bitmapImage.Height * 2.54 / 96.0).ToString("F2")));

            return metaData;
        }

        private void GetIllustrationReferences(String theDocumentFilePath, XElement theItem)
        {
            var reference = new XElement("Reference");
            reference.Add(new XElement("Title", XhtmlDocumentProvider.GetDocumentTitle(theDocumentFilePath)));
            reference.Add(new XElement("FilePath", theDocumentFilePath));

            var references = new XElement("References", reference);
            theItem.Add(references);
        }

        private void GetIllustrationAttributes(XElement theImageTag, XElement theItem)
        {
            theItem.Add(new XAttribute("Title", theImageTag.Attribute("title").Value));
            theItem.Add(new XAttribute("FilePath", theImageTag.Attribute("src").Value.Replace("..\\..\\..\\..\\..\\Sf-Images\\", "")));
            theItem.Add(new XAttribute("CopyRight", theImageTag.Attribute("alt").Value));
        }

        /// <summary>
        /// The image root path is removed from each name, and Substring(1) drops the following
        /// character. For example, root "C:\Img" and name "C:\Img\Anatomy" give "\Anatomy", then
        /// "Anatomy", which is resolved against the current directory. Directories that do not
        /// exist there are skipped silently, and every .xhtml file in subfolders is included.
        /// </summary>
        private IList<String> GetDocumentFilePaths(String[] theImageRootDirectoryNames)
        {
            IList<String> documentFilePathes = new List<String>();

            foreach (var imageRootDirectoryName in theImageRootDirectoryNames)
            {
                var directoryPath = imageRootDirectoryName.Replace(PathProvider.Instance.ImagesRootDirectoryPath, "").Substring(1);
                if (!Directory.Exists(directoryPath))
                {
                    continue;
                }

                foreach (var filePath in Directory.GetFiles(directoryPath, "*.xhtml", SearchOption.AllDirectories))
                {
                    documentFilePathes.Add(filePath);
                }
            }

            return documentFilePathes;
        }

        /// <summary>
        /// The Version attribute is today's date. If building an entry fails, the partly filled
        /// document is still returned, and CreateTaskArtefacts then saves it.
        /// </summary>
        private XDocument GetIllustrationsItemsDocument(IList<XElement> theItems)
        {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null), new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='Illustrations.xslt'"));
            try
            {
                document.Add(new XElement("Illustrations", new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd"))));

                foreach (var itemsEntry in theItems.OrderBy(aEntry => aEntry.Attribute("Title").Value))
                {
                    document.Root.Add(this.GetIllustrationsItemsDocumentEntry(itemsEntry));

                    this.ProtocolNormalAction(String.Format("- add illustration item '{0}' to illustrations items document", itemsEntry.Attribute("Title").Value));
                }

                return document;
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(String.Format("- illustrations items document failed: ({0})", exception.Message));
                this.Controller.WorkerEventArguments.Cancel = true;

                return document;
            }
        }

        private XElement GetIllustrationsItemsDocumentEntry(XElement theItem)
        {
            try
            {
                var datum = new XElement(theItem);
                datum.AddFirst(this.GetIllustrationsItemsDocumentEntryCopyRight(theItem));

                return datum;
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(String.Format("- get illustrations entry from item '{0}' failed: ({1})", theItem.Attribute("Title").Value, exception.Message));
                this.Controller.WorkerEventArguments.Cancel = true;

                // Adding null to an XContainer is ignored, so a failed entry is simply missing
                // from the document.
                return null;
            }
        }

        private XElement GetIllustrationsItemsDocumentEntryCopyRight(XElement theItem)
        {
            var theCopyRight = new XElement("CopyRight");
            var copyRight = new CopyRight(theItem.Attribute("CopyRight").Value);
            if (copyRight.Type != null) theCopyRight.Add(new XElement("Type", copyRight.Type));
            if (copyRight.EntitledPerson != null) theCopyRight.Add(new XElement("EntitledPerson", copyRight.EntitledPerson));
            if (copyRight.CreationYear != null) theCopyRight.Add(new XElement("CreationYear", copyRight.CreationYear));
            if (copyRight.License != null) theCopyRight.Add(new XElement("License", copyRight.License));
            if (copyRight.Remarks != null) theCopyRight.Add(new XElement("Remarks", copyRight.Remarks));
            return theCopyRight;
        }

        /// <summary>
        /// A save failure is logged and sets Cancel instead of propagating.
        /// </summary>
        private void SaveIllustrationsItemsDocument(XDocument theDocument)
        {
            var fileInfo = new FileInfo(IllustrationsProvider.Instance.IllustrationsDataFilePath);
            try
            {
                this.ProtocolMajorAction(string.Format("- save illustrations items document to file '{0}'", fileInfo.FullName));
                theDocument.Save(fileInfo.FullName);
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(string.Format("- save illustrations items document file '{0}' failed: ({1})", fileInfo.FullName, exception.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }
    }
}
