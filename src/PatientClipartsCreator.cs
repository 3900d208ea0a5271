/*
 * Renders two PNG patient cliparts per study title, one right and one left, and records each in
 * the "Patients" register. For each title a single XAML canvas is built whose mirror transform
 * carries the marker "R|L" as its ScaleX. CreatePatientClipartFile swaps that marker for 1 or -1,
 * renders, and then restores it, so one canvas serves both sides. Any exception sets the
 * controller's cancel flag, and the register is then not closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    #region class PatientClipartsCreator

    public class PatientClipartsCreator : ClipartCreator
    {
        #region Construction

        public PatientClipartsCreator(DataCreationController theController) : base(theController)
        { }

        #endregion Construction

        #region Creation

        /// <summary>
        /// Creation is successfull, if the eventing has not been canceled.
        /// </summary>
        /// <returns></returns>
        public bool Create()
        {
            ProtocolTaskStart("Create Patient Cliparts");
                        
            CreateTaskArtefacts();

            ProtocolTaskStop("Create Patient Cliparts");

            return !Controller.WorkerEventArguments.Cancel;
        }
        
        private void CreateTaskArtefacts()
        {
            try
            {
                // Titles are sorted alphabetically, so files and register entries are produced in
                // that order. For example, 3 studies give 6 files.
                IList<string> studyTitles = MedicalRecordProvider.Instance.StudyTitles.Select(aTitle => aTitle.Value).
                OrderBy(aTitle => aTitle).ToList();

                ProtocolMajorAction(String.Format("- create {0}'D patient clipart files (left and right) based on {1}'D studys",
                    (2 * studyTitles.Count).ToString(), studyTitles.Count.ToString()));

                OpenRegister("Patients");

                foreach (string title in studyTitles)
                {
                    XElement xamlData = GetPatientXamlData(title);

                    CreatePatientRightClipartFile(title, xamlData);

                    CreatePatientLeftClipartFile(title, xamlData);
                }

                CloseRegister();
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(String.Format("- create patient clipart files failed:{0}",
                        ConcatenateExceptionMessages(exception)));

                Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private XElement GetPatientXamlData(string theStudyTitle)
        {
            ProtocolNormalAction(string.Format("- get study '{0}' patient XAML data", theStudyTitle));

            // The 100x140 canvas matches the render size passed to the image factory and the
            // "100x140" suffix in the file name.
            XElement xamlData = new XElement(XamlEngine.WpfNamespace + "Canvas",
                            new XAttribute("Width", "100"),
                            new XAttribute("Height", "140"));

            xamlData.Add(CreateCanvasTransform());

            // The study's keywords produce a figure, and only its Canvas child is added, after the
            // transform.
            xamlData.Add(new GarralioManXamlEngine().
            GetMedicalCaseGarralioMan(new MedicalRecordFactory().
            GetKeyWords(theStudyTitle)).Element(XamlEngine.WpfNamespace + "Canvas"));

            return xamlData;
        }

        private XElement CreateCanvasTransform()
        {
            XElement canvasTransform = new XElement(XamlEngine.WpfNamespace + "Canvas.RenderTransform");
            XElement transform = new XElement(XamlEngine.WpfNamespace + "TransformGroup");

            // The first transform halves the figure about the origin.
            transform.Add(new XElement(XamlEngine.WpfNamespace + "ScaleTransform",
            new XAttribute("CenterX", "0"), new XAttribute("CenterY", "0"),
            new XAttribute("ScaleX", "0.5"), new XAttribute("ScaleY", "0.5")));

            // The second transform mirrors horizontally about x=50, the middle of the 100-wide
            // canvas, so a flipped figure stays in place. CenterY has no effect because ScaleY is
            // left at its default of 1.
            transform.Add(new XElement(XamlEngine.WpfNamespace + "ScaleTransform",
            new XAttribute("CenterX", "50"), new XAttribute("CenterY", "60"),
            new XAttribute("ScaleX", "R|L")));

            canvasTransform.Add(transform);

            return canvasTransform;
        }

        private void CreatePatientRightClipartFile(string theStudyTitle, XElement theXamlData)
        {
            CreatePatientClipartFile(theStudyTitle, theXamlData, "R");
        }

        private void CreatePatientLeftClipartFile(string theStudyTitle, XElement theXamlData)
        {
            CreatePatientClipartFile(theStudyTitle, theXamlData, "L");
        }

        private void CreatePatientClipartFile(string theStudyTitle, XElement theXamlData, string theLateralityId)
        {
            string clipartFilePath = CreateClipartFilePath(theStudyTitle, theLateralityId);

            ProtocolNormalAction(String.Format("- create clipart file '{0}'", clipartFilePath));

            AddPatientToRegister(theStudyTitle, theLateralityId, clipartFilePath);

            // Descendants searches the whole canvas, figure content included, and First throws if
            // no ScaleX still holds "R|L". After rendering, the marker is set back so that the
            // next side's call finds it again.
            XAttribute transformAttribute = theXamlData.Descendants(XamlEngine.WpfNamespace + "ScaleTransform").
                Where(aElement => aElement.Attribute("ScaleX").Value == "R|L").First().Attribute("ScaleX");

            // "L" gives -1 (mirrored). Any other id gives 1.
            transformAttribute.Value = theLateralityId == "L" ? "-1" : "1";

            new ImageFactory().ConvertXamlToImageByStaThread(theXamlData, new FileInfo(clipartFilePath),
            100, 140, null, ImageConverter.ImageFormats.Png);

            // Delete merker
            transformAttribute.Value = "R|L";
        }

        private void AddPatientToRegister(string theStudyTitle, string theLateralityId, string theFilePath)
        {
            // For title "S" and "L", the entry is titled "S [links]" in category
            // "Patient::Patient::S::links". The register gets only the file name.
            string dataTreeTitle = String.Format("{0} [{1}]", theStudyTitle, theLateralityId == "L" ? "links" : "rechts");

            string dataTreeCategory = String.Format("Patient::Patient::{0}::{1}", theStudyTitle,
            theLateralityId == "L" ? "links" : "rechts");

            string fileName = Path.GetFileName(theFilePath);

            AddToRegister(dataTreeTitle, dataTreeCategory, fileName);
        }

        private string CreateClipartFilePath(string theStudyTitle, string theLateralityId)
        {
            // The path is two levels above the working directory and is made absolute. It uses the
            // study name rather than the title, so name N with "R" gives
            // "Patient-N-R--100x140.png".
            return Path.GetFullPath(string.Format(@"..\..\Sf-Images\Data\Cliparts\Images\Patient-{0}-{1}--100x140.png",
            MedicalRecordProvider.Instance.GetStudyName(theStudyTitle), theLateralityId));
        }

        #endregion Creation        
    }

    #endregion
}
