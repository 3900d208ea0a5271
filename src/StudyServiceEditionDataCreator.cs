/*
 * Loads the release list XML from the given path. It then passes the list, with the source and
 * target roots, to the base ProcessReleaseList, which does the edition data work. A missing or
 * malformed list file throws; the error is logged with the list path and sets the shared Cancel
 * flag, so Create returns false.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.Xml.Linq;

    public class StudyServiceEditionDataCreator : EditionDataCreator {
        public StudyServiceEditionDataCreator(DataCreationController theController)
            : base(theController) {
            }

        public bool Create(string theSourceRootDirectoryPath, string theTargetRootDirectoryPath, string theReleaseListFilePath) {
            try {
                this.ProtocolMajorAction("- create study service edition data");

                var releaseList = this.GetReleaseList(theReleaseListFilePath);

                this.ProcessReleaseList(theSourceRootDirectoryPath, theTargetRootDirectoryPath, releaseList);
                }
            catch (Exception e) {
                this.ProtocolMajorAction(string.Format("- create study service edition data by release list '{0}' failed ({1})", theReleaseListFilePath, e.Message));
                this.Controller.WorkerEventArguments.Cancel = true;
                }

            return !this.Controller.WorkerEventArguments.Cancel;
            }

        private XElement GetReleaseList(string theReleaseListFilePath) {
            this.ProtocolMajorAction(string.Format("- use release list file '{0}'", theReleaseListFilePath));

            // XElement.Load returns only the root element of the list file, which is what
            // ProcessReleaseList receives.
            return XElement.Load(theReleaseListFilePath);
            }
        }
    }
