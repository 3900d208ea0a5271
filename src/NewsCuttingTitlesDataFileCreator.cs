/*
 * Writes an XML index of news cuttings, with one NewsCutting element per XHTML file whose name
 * contains "--" in the news cuttings directory. Create lists the files, builds the document sorted
 * by path, and saves it to the configured data file. A failure while listing or building skips
 * saving. Every failure is logged and sets the controller's shared Cancel flag, which Create
 * reports as false.
 */
namespace TorneNex.SymeLix
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;


    public class NewsCuttingTitlesDataFileCreator : ProductDataCreator
    {
        public NewsCuttingTitlesDataFileCreator(DataCreationController theController) : base(theController)
        {
        }

        public Boolean Create()
        {
            this.ProtocolTaskStart("Create News Cutting Titles Data File");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create News Cutting Titles Data File");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                var filePathes = this.GetNewsCuttingFilePathes();
                var document = this.GetNewsCuttingItemsDocument(filePathes);
                this.SaveNewsCuttingItemsDocument(document);
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(string.Format("- create news cutting titles data file failed:{0}", this.ConcatenateExceptionMessages(exception)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private String[] GetNewsCuttingFilePathes()
        {
            // Only the top directory is searched, and only file names containing "--" with the
            // .xhtml extension match.
            var filePathes = Directory.GetFiles(NewsCuttingProvider.Instance.NewsCuttingsDirectoryPath, "*--*.xhtml");
            this.ProtocolMajorAction(string.Format("- get {0}'D news cutting file pathes", filePathes.Length.ToString()));

            return filePathes;
        }

        private XDocument GetNewsCuttingItemsDocument(String[] theFilePathes)
        {
            // Unlike the illustrations file, no stylesheet instruction is added. The Version
            // attribute is the current date.
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null));
            document.Add(new XElement("NewsCuttings", new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd"))));

            // Sorting by full path orders entries by file name, since all files come from one
            // directory.
            foreach (var file in theFilePathes.OrderBy(aFilePath => aFilePath))
            {
                this.ProtocolNormalAction(string.Format("- add news cutting item '{0}' to news cutting items document", file));
                // Reference holds only the file name. Title and Source are read from each file,
                // and an unreadable file throws out to CreateTaskArtefacts, so nothing is saved.
                document.Root.Add(
                    new XElement("NewsCutting",
                        new XAttribute("Reference", new FileInfo(file).Name),
                        new XAttribute("Title", XhtmlDocumentProvider.GetDocumentTitle(file)),
                        new XAttribute("Source", XhtmlDocumentProvider.GetDocumentSource(file))));
            }

            return (document);
        }

        /// <summary>
        /// A save failure is logged and sets Cancel instead of propagating.
        /// </summary>
        private void SaveNewsCuttingItemsDocument(XDocument theDocument)
        {
            var fileInfo = new FileInfo(NewsCuttingProvider.Instance.NewsCuttingsDataFilePath);
            try
            {
                this.ProtocolMajorAction(string.Format("- save news cutting items document to file '{0}'", fileInfo.FullName));
                theDocument.Save(fileInfo.FullName);
            }
            catch (Exception exception)
            {
                this.ProtocolNormalAction(string.Format("- save news cutting items document file '{0}' failed: ({1})", fileInfo.FullName, exception.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }
    }
}
