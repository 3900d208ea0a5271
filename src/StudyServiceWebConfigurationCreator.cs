/*
 * Copies StudyService.dll.config from the application root into the target folder as Web.config,
 * replacing any existing file. The copy runs only while the shared Cancel flag is clear. An
 * exception, such as a missing source file, is logged and sets that flag, and Create returns its
 * negation.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;

    public class StudyServiceWebConfigurationCreator : ProgramDataCreator {
        public StudyServiceWebConfigurationCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create(string theTargetRootDirectoryPath) {
            try {
                this.ProtocolMajorAction("- create study service web configuration (Web.config)");

                if (!this.Controller.WorkerEventArguments.Cancel) {
                    this.CreateDocument(theTargetRootDirectoryPath);
                    }
                }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create study service web configuration failed ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private void CreateDocument(string theTargetRootDirectoryPath) {
            // The StudyService assembly's own config file is used unchanged as the web
            // configuration.
            var sourceFilePath = string.Format("{0}\\StudyService.dll.config", PathProvider.Instance.ApplicationRootDirectoryPath);
            var targetFilePath = string.Format("{0}\\Web.config", theTargetRootDirectoryPath);

            this.ProtocolNormalAction(string.Format("- copy file '{0}' to '{1}'", sourceFilePath, targetFilePath));
            File.Copy(sourceFilePath, targetFilePath, true);
            }
        }
    }
