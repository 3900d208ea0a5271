/*
 * Writes a one-line Global.asax into the given target folder. Its Application directive names the
 * study application class and C#. The text is built first and saved only while the shared Cancel
 * flag is clear. Any exception is logged and sets that flag, and Create returns its negation.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;

    public class StudyServiceAspNetWebApiConfigurationCreator : ProgramDataCreator {
        public StudyServiceAspNetWebApiConfigurationCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create(string theTargetRootDirectoryPath) {
            try {
                this.ProtocolMajorAction("- create study service ASP.NET Web API configuration (Global.asax)");

                var configuration = this.CreateDocument();

                // If Cancel is already set on entry, nothing is written and false is returned.
                if (!this.Controller.WorkerEventArguments.Cancel) {
                    this.SaveDocument(configuration, theTargetRootDirectoryPath);
                    }
                }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create study service ASP.NET Web API configuration failed ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private string CreateDocument() {
            this.ProtocolNormalAction("- create configuration document");

            return "<%@ Application Inherits='TorneNex.SymeLix.StudyOnlineStudyService.StudyApplication' Language='C#' %>";
            }

        private void SaveDocument(string theConfiguration, string theTargetRootDirectoryPath) {
            // FullName resolves a relative target path against the current directory. WriteAllText
            // replaces any existing file there.
            var filePath = new FileInfo(string.Format("{0}\\Global.asax", theTargetRootDirectoryPath)).FullName;
            
            this.ProtocolNormalAction(string.Format("- save configuration document to file '{0}'", filePath));
            File.WriteAllText(filePath, theConfiguration);
            }
        }
    }
