/*
 * Collects score markers from XHTML procedure text files and writes them, sorted by title, into
 * one Scores XML document at the path ScoresProvider supplies. The steps run as scan, sort, build,
 * then save. An exception while scanning or building is caught in CreateTaskArtefacts. A save
 * failure is caught inside the save method. Both set the shared Cancel flag, which Create returns
 * negated.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class ScoresDataCreator : ProductDataCreator {
        /// <summary>
        /// This is a relative path, so it resolves against the process's current directory.
        /// </summary>
        private string SourceDirectoryPath { get; } = @"Data\Procedures\Text";

        private ScoresDataCreator() {
        }

        public ScoresDataCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create() {
            this.ProtocolTaskStart("Create Scores Data");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Scores Data");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts() {
            try {
                var scoreTags = this.CollectScoreTags();
                var scoreItemsDocument = this.GetScoreItemsDocument(scoreTags);

                this.SaveScoreItemsDocument(scoreItemsDocument);
            }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create scores data file failed:{0}", this.ConcatenateExceptionMessages(e)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private IList<XElement> CollectScoreTags() {
            IList<XElement> scoreTags = this.GetScoreTagsFromProcedures();
            scoreTags = this.SortFoundScoreTags(scoreTags);

            this.ProtocolMajorAction(string.Format("- {0}'D score tags found", scoreTags.Count.ToString()));

            return scoreTags;
            }

        private XDocument GetScoreItemsDocument(IList<XElement> theScores) {
            var document = new XDocument(new XDeclaration("1.0", "utf-8", null));

            // Version holds the local date of the run in yyyy-MM-dd form, so runs on the same day
            // give the same value.
            document.Add(new XElement("Scores", new XAttribute("Version", DateTime.Now.ToString("yyyy-MM-dd"))));

            foreach (XElement aScore in theScores) {
                this.ProtocolNormalAction(string.Format("- add score item '{0}' to score items document", aScore.Element("ScoreTitle").Value));
                // The Score elements built during the scan have no parent yet, so Add attaches
                // them rather than copying them.
                document.Root.Add(aScore);
                }

            return document;
            }

        private void SaveScoreItemsDocument(XDocument theDocument) {
            var file = new System.IO.FileInfo(ScoresProvider.ScoresDataFilePath);

            try {
                this.ProtocolMajorAction(string.Format("- save score items document to file '{0}'", file.FullName));
                theDocument.Save(file.FullName);
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- save score items document file '{0}' failed: ({1})", file.FullName, e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private IList<XElement> GetScoreTagsFromProcedures() {
            var scoreTags = new List<XElement>();

            // Every file in the folder is parsed as XML, with no extension filter. One file that
            // fails to load aborts the whole scan.
            foreach (var filePath in Directory.GetFiles(this.SourceDirectoryPath)) {
                var file = XElement.Load(filePath);
                // Only body and div elements in the XHTML namespace are checked for a data.score
                // attribute.
                var mainTags = file.Descendants().Where(aTag => aTag.Name == XhtmlDocumentProvider.XhtmlNamespace + "body" || aTag.Name == XhtmlDocumentProvider.XhtmlNamespace + "div").ToList();

                foreach (var aTag in mainTags) {
                    if (aTag.Attribute("data.score") != null) {
                        XElement scoreTag = new XElement("Score");

                        scoreTag.Add(new XElement("ScoreTitle", aTag.Attribute("data.score").Value));
                        scoreTag.Add(new XElement("SourceFilePath", filePath));
                        // Single throws unless the file has exactly one h1. A missing span inside
                        // it makes Element return null, and reading Value then throws. Either case
                        // aborts the scan.
                        scoreTag.Add(new XElement("SourceTitle", file.Descendants(XhtmlDocumentProvider.XhtmlNamespace + "h1").Single().Element(XhtmlDocumentProvider.XhtmlNamespace + "span").Value));

                        scoreTags.Add(scoreTag);

                        this.ProtocolNormalAction(string.Format("- get score '{0}' found in procedure '{1}' (file: '{2}')", scoreTag.Element("ScoreTitle").Value, scoreTag.Element("SourceTitle").Value, scoreTag.Element("SourceFilePath").Value));
                        }
                    }
                }

            return scoreTags;
            }

        private IList<XElement> SortFoundScoreTags(IList<XElement> theScores) {
            // OrderBy is stable, so scores with equal titles keep their file and document order.
            return theScores.OrderBy(aItem => aItem.Element("ScoreTitle").Value).ToList();
            }
        }
    }
