namespace TorneNex.SymeLix
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using System.Windows.Controls;
    using System.Threading;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using static TorneNex.SymeLix.ImageConverter;


    /// <summary>
    /// Runs the XAML-to-image conversion on a dedicated STA thread, because WPF rendering fails on
    /// MTA threads.
    /// </summary>
    public class ImageFactory
    {
        public void ConvertXamlToImageByStaThread(XElement theXaml,
            FileInfo theImageFileInfo,
            Nullable<Double> theTargetWidth = null,
            Nullable<Double> theTargetHeight = null,
            Nullable<Double> theTargetScaleFactor = null,
            ImageFormats theTargetFormat = ImageFormats.Png)
        {
            this.Xaml = theXaml;
            this.ImageFileInfo = theImageFileInfo;
            // Without a scale factor, a missing width or height is taken from the root's Width/Height
            // attributes, which must then exist and parse. With a scale factor, missing lengths stay
            // unset so GetStretchValue can use the scale factor.
            this.TargetWidth = !theTargetWidth.HasValue && !theTargetScaleFactor.HasValue ? Double.Parse(this.Xaml.Attribute("Width").Value) : theTargetWidth;
            this.TargetHeight = !theTargetHeight.HasValue && !theTargetScaleFactor.HasValue ? Double.Parse(this.Xaml.Attribute("Height").Value) : theTargetHeight;
            this.TargetFormat = theTargetFormat;
            this.TargetScaleFactor = theTargetScaleFactor;

            Exception workerException = null;
            Thread thread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    ConvertXamlToImage();
                }
                catch (Exception ex)
                {
                    workerException = ex;
                }
            }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks until the file is written. An exception on the worker thread is
            // passed back to this caller.
            thread.Join();
            if (workerException != null)
            {
                ExceptionDispatchInfo.Capture(workerException).Throw();
            }
        }

        private void ConvertXamlToImage()
        {
            ImageConverter converter = new ImageConverter();
            converter.ConvertXamlToImageFile(this.Xaml, this.ImageFileInfo, this.TargetWidth, this.TargetHeight, this.TargetScaleFactor, this.TargetFormat);
        }

        public XElement Xaml { get; set; }

        public FileInfo ImageFileInfo { get; set; }

        public Nullable<Double> TargetWidth { get; set; }

        public Nullable<Double> TargetHeight { get; set; }

        public Nullable<Double> TargetScaleFactor { get; set; }

        public ImageFormats TargetFormat { get; set; }
    }
}
