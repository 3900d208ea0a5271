/*
 * Produces stress factor icons in three steps. First it builds template-based icons through the
 * IconCreator base with the "Stressfaktor" prefix. Then it writes placeholder icons for each
 * stress factor id that has no template image of its own. Finally it closes the register. Any
 * exception skips the remaining steps, is logged, and sets the shared Cancel flag that Create
 * returns negated.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class StressFactorIconsCreator : IconCreator {
        public StressFactorIconsCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create() {
            this.ProtocolTaskStart("Create Stress Factor Icons");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Stress Factor Icons");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts() {
            try {
                this.CreateTemplateBasedIconFiles("Stressfaktor");
                this.CreatePlaceholderIconFiles();
                this.CloseRegister();
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create stress factor icon files failed:{0}", this.ConcatenateExceptionMessages(e)));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private void CreatePlaceholderIconFiles() {
            Bitmap bitmap = null;
            
            try {
                // This relative path resolves against the current directory.
                FileInfo file = new FileInfo("..\\..\\Sf-Pictures\\Icons\\Templates\\Stressfaktor-Placeholder.png");

                this.ProtocolNormalAction(string.Format("- get stress factor icon placeholder bitmap based on template file '{0}'", file.FullName));
                bitmap = IconFactory.GetBitmap(file.FullName);

                // Ids come from the Id attribute of each StressFactor element. A missing Id
                // throws, and the exception is wrapped below.
                foreach (string iconName in StressFactorsProvider.Instance.StressFactorsData.Elements("StressFactor").Select(aItem => aItem.Attribute("Id").Value).ToArray()) {
                    // A file "Stressfaktor-<id>.png" counts as a real template. For example, id
                    // "7" with no such file gets a placeholder named "Stressfaktor-7".
                    if(!File.Exists(string.Format("..\\..\\Sf-Pictures\\Icons\\Templates\\Stressfaktor-{0}.png", iconName))) {
                        this.CreatePlaceholderIconFiles(bitmap, string.Format("Stressfaktor-{0}", iconName));
                        }
                    }
                }
            catch (Exception e) {
                // The wrapped exception reaches CreateTaskArtefacts, so CloseRegister is skipped.
                throw new GarbeLor(string.Format("Create stress factor placeholder icon files failed."), e);
                }
            finally {
                // One placeholder bitmap serves every created icon. It is disposed once, after the
                // loop or after a failure.
                bitmap?.Dispose();
                }
            }
        }
    }
