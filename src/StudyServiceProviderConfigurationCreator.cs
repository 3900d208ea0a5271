/*
 * Builds the study service provider configuration through the ConfigurationCreator base. A
 * document is created for the target folder, then filled with the product name and the "Server"
 * edition, then saved. Each later step runs only while the shared Cancel flag is clear, so a base
 * step that sets it stops the sequence without an exception.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.Xml.Linq;

    public class StudyServiceProviderConfigurationCreator : ConfigurationCreator {
        public StudyServiceProviderConfigurationCreator(DataCreationController theController)
            : base(theController) {
            }

        public bool Create(string theTargetRootDirectoryPath) {
            try {
                this.ProtocolMajorAction("- create study service provider configuration");

                var configuration = this.CreateDocument(theTargetRootDirectoryPath);

                if (!this.Controller.WorkerEventArguments.Cancel) {
                    this.CompleteDocument(configuration);
                    }

                if (!this.Controller.WorkerEventArguments.Cancel) {
                    this.SaveDocument(configuration, theTargetRootDirectoryPath);
                    }
                }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create study service provider configuration failed ({0})", e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private void CompleteDocument(XDocument theConfiguration) {
            this.ProtocolNormalAction("- complete configuration parts");

            // Both Release/ProductName and Edition must already exist in the base document. If
            // either is missing, Element returns null and the assignment throws; Create catches
            // this.
            theConfiguration.Root.Element("Release").Element("ProductName").Value = EditionIdConverter.GetEditionDisplalyTitle("StudyService");
            theConfiguration.Root.Element("Edition").Value = "Server";
            }
        }
    }
