/*
 * Builds program XML files from templates, then time table XML files from program files, all in
 * one data folder under the application root. Create runs the two passes in order, and the time
 * table pass scans for "Program--*.xml" files. Each level catches its own exceptions, logs them
 * and sets the controller's shared Cancel flag instead of rethrowing. As a result, one failing
 * file does not stop the others, and Create reports success as the negation of that flag.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class SanProgramsDataCreator : ProductDataCreator {
        /// <summary>
        /// The path is resolved once, when the object is built, through DirectoryInfo.FullName.
        /// Every scan, import and save below uses it.
        /// </summary>
        private string myDataRootDirectoryPath = new DirectoryInfo(string.Format("{0}\\Data\\SanTraining\\TimeTable", PathProvider.Instance.ApplicationRootDirectoryPath)).FullName;

        public SanProgramsDataCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create() {
            this.ProtocolTaskStart("Create Aid organization Data");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Aid organization Data");

            // The methods below set Cancel on any failure. If the flag was already set on entry,
            // this returns false even when every step here succeeds.
            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts() {
            // Program data is written first, so the time table pass reads program files that are
            // already up to date.
            try {
                this.CreateProgramData();
                this.CreateTimeTableData();
            }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create aid organization data failed:{0}", this.ConcatenateExceptionMessages(e)));
                this.Controller.WorkerEventArguments.Cancel = true;
            }
        }

        public void CreateProgramData() {
            try {
                // Only top-level files whose names start with "TemplateProgram--" are read. If
                // none match, a count of zero is logged and nothing else happens.
                var programTemplateFilePaths = Directory.GetFiles(this.myDataRootDirectoryPath, "TemplateProgram--*.xml", SearchOption.TopDirectoryOnly);
                this.ProtocolMajorAction(string.Format("- {0}'D program templates found to create program data", programTemplateFilePaths.Length.ToString()));

                foreach (string xmlFilePath in programTemplateFilePaths) {
                    // A failing template is caught inside the per-file overload, so the loop goes
                    // on with the next template even after Cancel is set.
                    this.CreateProgramData(xmlFilePath);
                    }
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create aid organization program data failed: ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        public void CreateTimeTableData() {
            try {
                var programFilePaths = Directory.GetFiles(this.myDataRootDirectoryPath, "Program--*.xml", SearchOption.TopDirectoryOnly);
                this.ProtocolMajorAction(string.Format("- {0}'D programs found to create time table data", programFilePaths.Length.ToString()));

                foreach (string xmlFilePath in programFilePaths) {
                    this.CreateTimeTableData(xmlFilePath);
                    }
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create aid organization time tables data failed: ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private void CreateProgramData(string theTemplateFilePath) {
            try {
                var programTemplate = XElement.Load(theTemplateFilePath);
                // ToList takes a snapshot of the Import elements, because each one is replaced
                // inside the loop and the live Elements sequence would change while being walked.
                var sanProgramTemplates = programTemplate.Elements("Import").ToList();

                for (int i = 0; i < sanProgramTemplates.Count; i++) {
                    this.ProtocolNormalAction(string.Format("- import '{0}' to data template '{1}'", sanProgramTemplates[i].Attribute("FileName").Value, new FileInfo(theTemplateFilePath).Name));
                    // Each Import element is replaced by the root of the file named in its
                    // FileName attribute, resolved against the data folder. For example, FileName
                    // "A.xml" loads "<data folder>\A.xml" and puts its root where the Import was.
                    // A missing FileName attribute throws, which the catch below logs.
                    sanProgramTemplates[i].ReplaceWith(XElement.Load(string.Format(string.Format("{0}\\{1}", this.myDataRootDirectoryPath, sanProgramTemplates[i].Attribute("FileName").Value))));
                    }

                this.ProtocolNormalAction(string.Format("- save aid organization program data in file '{0}'", string.Format("{0}\\{1}", this.myDataRootDirectoryPath, programTemplate.Attribute("TargetProgramFileName").Value)));
                // The merged template, still carrying its TargetProgramFileName attribute, is
                // saved under that name in the same folder.
                programTemplate.Save(string.Format("{0}\\{1}", this.myDataRootDirectoryPath, programTemplate.Attribute("TargetProgramFileName").Value));
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create aid organization program data from template '{0}' failed: ({1})", theTemplateFilePath, e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private void CreateTimeTableData(string theProgramFilePath) {
            try {
                var program = XElement.Load(theProgramFilePath);

                // Program files without a TargetTimeTableFileName attribute are skipped without a
                // log entry.
                if (program.Attribute("TargetTimeTableFileName") != null) {
                    // The XElement copy constructor makes a deep copy, so adding the program
                    // changes only this copy and not the element the provider returned.
                    var timeTable = new XElement(SanTrainingProvider.Instance.GetTimeTable(SanTrainingProvider.Instance.TrainingSpecificationFileName));

                    timeTable.Add(program);

                    this.ProtocolNormalAction(string.Format("- save aid organization program time table in file '{0}'", string.Format("{0}\\{1}", this.myDataRootDirectoryPath, program.Attribute("TargetTimeTableFileName").Value)));
                    timeTable.Save(string.Format("{0}\\{1}", this.myDataRootDirectoryPath, program.Attribute("TargetTimeTableFileName").Value));
                    }
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create aid organization time table data from program data file '{0}' failed: ({1})", theProgramFilePath, e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }
        }
    }
