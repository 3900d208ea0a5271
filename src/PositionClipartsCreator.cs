/*
 * Renders a PNG clipart for each position in two passes, at scale 0.1 and 0.4, and records each in
 * the "Positions" register. ScaleFactor is shared state: each pass sets it first, and canvas size,
 * transform and register category all read it. Generic positions produce one image, drawn for
 * qualification "San" and filed without a qualification. Other positions produce one image per
 * qualification id. A failing pass is wrapped in GarbeLor and caught in CreateTaskArtefacts, which
 * sets the cancel flag, skips any later pass and leaves the register open.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml.Linq;


namespace TorneNex.SymeLix
{
    #region class PositionClipartsCreator

    public class PositionClipartsCreator : ClipartCreator
    {
        #region Properties

        /// <summary>
        /// Set only by CreatePositionCliparts and valid for the current pass.
        /// </summary>
        private double ScaleFactor { get; set; }

        #endregion Properties
        
        #region Construction

        public PositionClipartsCreator(DataCreationController theController) : base(theController)
        { }

        #endregion Construction

        #region Creation

        /// <summary>
        /// Creation is successfull, if the eventing has not been canceled.
        /// </summary>
        /// <returns></returns>
        public bool Create()
        {
            ProtocolTaskStart("Create Position Cliparts");

            CreateTaskArtefacts();

            ProtocolTaskStop("Create Position Cliparts");

            return !Controller.WorkerEventArguments.Cancel;
        }

        private void CreateTaskArtefacts()
        {
            try
            {
                ProtocolMajorAction("- create position clipart files based on " + PositionProvider.Instance.Positions.Count.ToString() + 
                "'D specifications found in clipart specification file '" + PathProvider.Instance.ApplicationRootDirectoryPath +
                "\\Data\\Positions\\Positions.xml'");

                OpenRegister("Positions");

                // The 0.4 pass overwrites ScaleFactor. Its files differ from the 0.1 pass because
                // the pixel size is part of each file name.
                CreatePositionCliparts(0.1);

                CreatePositionCliparts(0.4);

                CloseRegister();
            }
            catch (Exception exception)
            {
                ProtocolNormalAction(String.Format("- create position clipart files failed:{0}",
                        ConcatenateExceptionMessages(exception)));

                Controller.WorkerEventArguments.Cancel = true;
            }
        }

        private void CreatePositionCliparts(double theScaleFactor)
        {
            ScaleFactor = theScaleFactor;

            try
            {
                ProtocolMajorAction(String.Format("- create {0}'D position clipart files with scale factor {1}'D",
                PositionProvider.Instance.Positions.Count.ToString(), ScaleFactor.ToString("F1")));

                foreach (XAttribute id in PositionProvider.Instance.PositionIds)
                {
                    // The explicit string cast yields the attribute's value.
                    string positionId = (string)id;

                    if (PositionProvider.Instance.IsGenericPosition(positionId))
                    {
                        XElement positionXamlData = GetPositionXamlData(positionId, "San");

                        // A null qualification removes the qualification from the file name and
                        // title, while the register category still uses the title for "San".
                        CreatePositionFile(positionId, null, positionXamlData);
                    }
                    else
                    {
                        foreach (string qualificationId in QualificationProvider.Instance.QualificationIds)
                        {
                            XElement positionXamlData = GetPositionXamlData(positionId, qualificationId);

                            CreatePositionFile(positionId, qualificationId, positionXamlData);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The original exception is kept as the inner exception. ScaleFactor is formatted
                // here with the current culture.
                throw new GarbeLor(String.Format(
                    "Create position clipart files with scale factor {0}'D failed.", ScaleFactor.ToString()), exception);
            }
        }

        private XElement GetPositionXamlData(string aPositionId, string theQualificationId)
        {
            ProtocolNormalAction(string.Format("- get position specification '{0}' for qualification '{1}' XAML data",
            aPositionId, theQualificationId));

            XElement spec = new PositionXamlEngine().GetCanvas(PositionProvider.Instance.
            GetPositionTitleById(aPositionId), theQualificationId);

            // The spec canvas must carry numeric Width and Height attributes, or parsing throws
            // and the pass fails.
            Size specSize = GetElementSize(spec);

            // The size is scaled and then truncated toward zero. For example, a 300x450 spec gives
            // 30x45 at 0.1 and 120x180 at 0.4, while the transform scales the content by the same
            // factor.
            XElement xamlData = new XElement(
                XamlEngine.WpfNamespace + "Canvas",
                new XAttribute("Width", ((int)(specSize.Width * ScaleFactor)).ToString()),
                new XAttribute("Height", ((int)(specSize.Height * ScaleFactor)).ToString()));

            xamlData.Add(CreateCanvasTransform());

            xamlData.Add(spec);

            return xamlData;
        }

        private XElement CreateCanvasTransform()
        {
            XElement canvasTransform = new XElement(XamlEngine.WpfNamespace + "Canvas.RenderTransform");

            // The invariant culture keeps a dot as the decimal separator in the XAML whatever the
            // machine's locale, for example "0.4".
            canvasTransform.Add(new XElement(XamlEngine.WpfNamespace + "ScaleTransform", new XAttribute("CenterX", "0"),
            new XAttribute("CenterY", "0"), new XAttribute("ScaleX", ScaleFactor.ToString("F1", CultureInfo.InvariantCulture)),
            new XAttribute("ScaleY", ScaleFactor.ToString("F1", CultureInfo.InvariantCulture))));

            return canvasTransform;
        }

        private Size GetElementSize(XElement theCanvas)
        {
            Size size = new Size();

            size.Width = Double.Parse(theCanvas.Attribute("Width").Value);

            size.Height = Double.Parse(theCanvas.Attribute("Height").Value);

            return size;
        }

        private void CreatePositionFile(string thePositionId, string theQualificationId, XElement theXamlData)
        {
            // The size is read back from the already scaled outer canvas, so image dimensions,
            // file name and canvas agree.
            Size size = GetElementSize(theXamlData);

            string clipartFilePath = CreatePositionFilePath(thePositionId, theQualificationId, size);

            ProtocolNormalAction(string.Format("- create clipart file '{0}'", clipartFilePath));

            AddPositionToRegister(thePositionId, theQualificationId, clipartFilePath);

            new ImageFactory().ConvertXamlToImageByStaThread(theXamlData, new FileInfo(clipartFilePath),
            size.Width, size.Height, null, ImageConverter.ImageFormats.Png);
        }

        private void AddPositionToRegister(string thePositionId, string theQualificationId, string theFilePath)
        {
            // For example, "Title (Q)" with a qualification, or just "Title" for a generic
            // position.
            string dataTreeTitle = theQualificationId != null ? String.Format("{0} ({1})",
            PositionProvider.Instance.GetPositionTitleById(thePositionId),
            theQualificationId) : PositionProvider.Instance.GetPositionTitleById(thePositionId);

            // For example, "Position0.1::Title::QualificationTitle", with the scale written
            // invariantly.
            string dataTreeCategory = string.Format("Position{0}::{1}::{2}", ScaleFactor.ToString("F1", CultureInfo.InvariantCulture),
            PositionProvider.Instance.GetPositionTitleById(thePositionId), QualificationProvider.Instance.
            GetQualificationTitle( theQualificationId != null ? theQualificationId : "San"));

            string fileName = Path.GetFileName(theFilePath);

            AddToRegister(dataTreeTitle, dataTreeCategory, fileName);
        }

        private string CreatePositionFilePath(string thePositionId, string theQualificationId, Size theSize)
        {
            // D3 pads to three digits, so position P, qualification Q and size 30x45 give
            // "Position-P-Q--030x045.png". The path stays relative to the working directory.
            return string.Format(@"..\..\Sf-Images\Data\Cliparts\Images\Position-{0}{1}--{2}x{3}.png", thePositionId,
            theQualificationId != null ? string.Format("-{0}", theQualificationId) : "",
            ((int)theSize.Width).ToString("D3"), ((int)theSize.Height).ToString("D3"));
        }
        #endregion Creation
    }

    #endregion
}
