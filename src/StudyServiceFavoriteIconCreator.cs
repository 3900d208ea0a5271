/*
 * Copies the study online program icon from the images root into the target folder as favicon.ico.
 * The copy runs only while the shared Cancel flag is clear. An exception, such as a missing source
 * file, is logged and sets that flag, and Create returns its negation.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;

    public class StudyServiceFavoriteIconCreator : ProgramDataCreator {
        public StudyServiceFavoriteIconCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create(string theTargetRootDirectoryPath) {
            try {
                this.ProtocolMajorAction("- create study service favorite icon (favicon.ico)");

                if (!this.Controller.WorkerEventArguments.Cancel) {
                    this.CreateDocument(theTargetRootDirectoryPath);
                    }
                }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create study service favorite icon failed ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private void CreateDocument(string theTargetRootDirectoryPath) {
            var sourceFilePath = string.Format("{0}\\Data\\Documents\\Images\\ProgramIcon-StudyOnline.ico", PathProvider.Instance.ImagesRootDirectoryPath);
            var targetFilePath = string.Format("{0}\\favicon.ico", theTargetRootDirectoryPath);

            this.ProtocolNormalAction(string.Format("- copy file '{0}' to '{1}'", sourceFilePath, targetFilePath));
            // The true argument lets the copy overwrite a favicon.ico left by an earlier run.
            File.Copy(sourceFilePath, targetFilePath, true);
            }
        }
    }
