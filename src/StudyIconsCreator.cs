/*
 * Regenerates study icon templates. It deletes the existing "Fallbeispiel-*.png" files, then
 * renders one 256x256 white-background image per study title from the medical record provider. The
 * IconCreator base then builds icons from those templates. For each title, the engine produces
 * figure XAML from the study's keywords; this code scales and centres it, wraps it in a grid and
 * converts it to PNG on an STA thread. Any exception stops the remaining steps and sets the shared
 * Cancel flag.
 */
namespace TorneNex.SymeLix {
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public class StudyIconsCreator : IconCreator {
        /// <summary>
        /// One engine and one image factory are reused for every study rendered by this creator.
        /// </summary>
        private GarralioManXamlEngine myGarralioManXamlEngine = new GarralioManXamlEngine();
        private ImageFactory myImageFactory = new ImageFactory();

        public StudyIconsCreator(DataCreationController theController)
            : base(theController) {
        }

        public bool Create() {
            this.ProtocolTaskStart("Create Study Icons");
            this.CreateTaskArtefacts();
            this.ProtocolTaskStop("Create Study Icons");

            return !this.Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts() {
            try {
                // Old "Fallbeispiel-*" templates are removed before regeneration, so deleted or
                // renamed studies leave none behind.
                this.DeleteTemplateIconFiles();
                this.CreateTemplateIconFiles();
                this.CreateTemplateBasedIconFiles("Fallbeispiel");
                }
            catch (Exception e) {
                this.ProtocolNormalAction(string.Format("- create study icon files failed:{0}", this.ConcatenateExceptionMessages(e)));
                this.Controller.WorkerEventArguments.Cancel = true;
                }
            }

        private void DeleteTemplateIconFiles() {
            // This relative path resolves against the current directory, and only top-level
            // "Fallbeispiel-*.png" files match.
            var paths = Directory.GetFiles("..\\..\\Sf-Pictures\\Icons\\Templates", "Fallbeispiel-*.png", SearchOption.TopDirectoryOnly);

            this.ProtocolMajorAction(string.Format("- remove {0}'D existing GarraLio-Man template files", paths.Length.ToString()));

            foreach (string aPath in paths) {
                // The existence check skips a file that disappears between listing and deletion.
                if (File.Exists(aPath)) {
                    this.DeleteTemplateIconFile(aPath);
                    }
                }
            }

        private void DeleteTemplateIconFile(string aFilePath) {
            this.ProtocolNormalAction(string.Format("- remove GarraLio-Man template file '{0}'", aFilePath));
            File.Delete(aFilePath);
            }

        private void CreateTemplateIconFiles() {
            // Titles are sorted so templates are created and logged in a fixed alphabetical order.
            var studyTitles = MedicalRecordProvider.Instance.StudyTitles.Select(aTitle => aTitle.Value).OrderBy(aTitle => aTitle).ToList();
                
            this.ProtocolMajorAction(string.Format("- create GarraLio-Man template files based on {0}'D study specifications", studyTitles.Count.ToString()));
            foreach (string aValue in studyTitles) {
                this.CreateTemplateIconFile(aValue);
            }
            }

        private void CreateTemplateIconFile(string theStudyTitle) {
            // The file name comes from the study name that the provider maps the title to, not
            // from the title itself.
            var file = new FileInfo(string.Format("..\\..\\Sf-Pictures\\Icons\\Templates\\Fallbeispiel-{0}.png", MedicalRecordProvider.Instance.GetStudyName(theStudyTitle)));

            this.ProtocolNormalAction(string.Format("- create '{0}' template file related to study '{1}'", file.FullName, theStudyTitle));
            
            this.myImageFactory.ConvertXamlToImageByStaThread(this.CreateTemplateIcon(this.CreateIconableGarralioMan(theStudyTitle)), file);
            }

        private XElement CreateTemplateIcon(XElement theGarralioMan) {
            XElement grid = new XElement(XamlEngine.WpfNamespace + "Grid",
                                             new XAttribute("Background", "White"),
                                             new XAttribute("Width", "256"),
                                             new XAttribute("Height", "256"));
            
            // The copy constructor takes a deep copy of the figure's Canvas alone, without its
            // parent. A figure with no Canvas gives null here, and the constructor throws.
            grid.Add(new XElement(theGarralioMan.Element(XamlEngine.WpfNamespace + "Canvas")));

            return grid;
            }

        private XElement CreateIconableGarralioMan(string theStudyTitle) {
            return this.IconableGarralioMan(this.CreateGarralioMan(theStudyTitle));
            }

        private XElement CreateGarralioMan(string theStudyTitle) {
            return this.myGarralioManXamlEngine.GetMedicalCaseGarralioMan(new MedicalRecordFactory().GetKeyWords(theStudyTitle));
            }

        private XElement IconableGarralioMan(XElement theGarralioMan) {
            // The 0.9 layout scale shrinks the canvas, for example from 200 to 180 units, which
            // leaves a margin inside the 256 grid. AddFirst places the property element before the
            // canvas children.
            theGarralioMan.Element(XamlEngine.WpfNamespace + "Canvas").AddFirst(new XElement(XamlEngine.WpfNamespace + "Canvas.LayoutTransform", new XElement(XamlEngine.WpfNamespace + "ScaleTransform", 
                                                                               new XAttribute("ScaleX", "0.9"), new XAttribute("ScaleY", "0.9"))));
            // Centre alignment lets the grid place the scaled canvas in the middle of its 256x256
            // area.
            theGarralioMan.Element(XamlEngine.WpfNamespace + "Canvas").Add(new XAttribute("HorizontalAlignment", "Center"));
            theGarralioMan.Element(XamlEngine.WpfNamespace + "Canvas").Add(new XAttribute("VerticalAlignment", "Center"));
            
            return theGarralioMan;
            }
        }
    }
