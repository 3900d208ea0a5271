/*
 * Renders WPF content to a bitmap and encodes it to an image file in one of six formats. The XAML
 * path parses markup into a FrameworkElement, sizes and lays it out, paints it through a
 * VisualBrush into a DrawingVisual, renders that at 96 dpi and encodes it into an open stream. The
 * canvas path optionally applies a scale LayoutTransform, derives the pixel size from the
 * transform, arranges, renders the canvas directly and writes with File.Create. Both public
 * methods wrap any failure in a BadImageFormatException carrying the cause. WPF objects must be
 * created and rendered on an STA thread.
 */
namespace TorneNex.SymeLix
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;


    public class ImageConverter
    {
        public void ConvertXamlToImageFile(XElement theXaml,
            FileInfo theFileInfo,
            Nullable<Double> theTargetWidth,
            Nullable<Double> theTargetHeight,
            Nullable<Double> theTargetScaleFactor,
            ImageFormats theTargetFormat)
        {
            StreamWriter targetStream = null;
            try
            {
                // Passing false for append truncates an existing file. The writer is only used for
                // its BaseStream and is closed in finally even when encoding fails.
                targetStream = new StreamWriter(theFileInfo.FullName, false);
                this.ExportTarget(this.GetSource(theXaml, theTargetWidth, theTargetHeight, theTargetScaleFactor), targetStream, theTargetFormat);
            }
            catch (Exception exception)
            {
                throw new BadImageFormatException(String.Format("Convert XAML to image file '{0}' failed.", theFileInfo.FullName), exception);
            }
            finally
            {
                if (targetStream != null) targetStream.Close();
            }
        }

        /// <summary>
        /// The canvas passed in is changed: its LayoutTransform is replaced when a scale factor is
        /// given, and it is re-arranged.
        /// </summary>
        public void ConvertCanvasToImageFile(Canvas theCanvas,
            FileInfo theFileInfo,
            Nullable<Double> theTargetScaleFactor,
            ImageFormats theTargetFormat)
        {
            try
            {
                if (theTargetScaleFactor.HasValue) this.ResizeCanvas(theCanvas, theTargetScaleFactor.Value);

                var imageSize = this.CalculateImageSize(theCanvas);

                this.RearrageCanvasToImageSize(theCanvas, imageSize);

                var imageBitmap = this.CreateImageBitmapFromCanvas(theCanvas, imageSize);

                this.SaveBitmapAsFile(imageBitmap, theFileInfo, theTargetFormat);
            }
            catch (Exception exception)
            {
                throw new BadImageFormatException(String.Format("Convert canvas to image file '{0}' failed.", theFileInfo.FullName), exception);
            }
        }

        /// <summary>
        /// Each dimension is resolved by GetStretchValue. For example, Width 200 with scale factor
        /// 1.5 gives 300. Measure and Arrange give the parsed element a layout before the
        /// VisualBrush paints it.
        /// </summary>
        private FrameworkElement GetSource(XElement theXaml, Nullable<Double> theTargetWidth, Nullable<Double> theTargetHeight, Nullable<Double> theTargetScaleFactor)
        {
            var source = XamlReader.Parse(theXaml.ToString(SaveOptions.DisableFormatting)) as FrameworkElement;
            source.Width = this.GetStretchValue(source.Width, theTargetWidth, theTargetScaleFactor);
            source.Height = this.GetStretchValue(source.Height, theTargetHeight, theTargetScaleFactor);
            source.Measure(new Size(source.Width, source.Height));
            source.Arrange(new Rect(new Size(source.Width, source.Height)));

            return source;
        }

        private void ExportTarget(FrameworkElement theSourceElement, StreamWriter theTargetStream, ImageFormats theTargetFormat)
        {
            var source = this.RenderFrameworkElementToBitmapSource(theSourceElement);
            var encoder = this.GetBitmapEncoder(theTargetFormat);
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(theTargetStream.BaseStream);
        }

        private BitmapSource RenderFrameworkElementToBitmapSource(FrameworkElement theElement)
        {
            var targetVisual = new DrawingVisual();

            var targetContext = targetVisual.RenderOpen();
            var visualBrush = new VisualBrush(theElement);
            // The brush fills a rectangle exactly the element's size at the origin, so the picture
            // is not stretched.
            targetContext.DrawRectangle(visualBrush, null, new Rect(new Point(), new Size(theElement.Width, theElement.Height)));
            targetContext.Close();

            // Casting to Int32 truncates the size, so a width of 300.7 becomes 300 pixels.
            var bitmap = new RenderTargetBitmap((Int32)theElement.Width, (Int32)theElement.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(targetVisual);

            return bitmap;
        }

        /// <summary>
        /// An explicit length wins over the source value. Otherwise the source value must be
        /// greater than zero, which also rejects NaN, the value of an unset WPF Width or Height.
        /// With no scale factor the source value is kept; with one it is multiplied. Giving both a
        /// length and a scale factor throws.
        /// </summary>
        private double GetStretchValue(Double theSourceValue, Nullable<Double> theLengthValue, Nullable<Double> theScaleFactor)
        {
            if (theLengthValue.HasValue && theScaleFactor.HasValue) throw new ArgumentNullException("Both stretch numbers (Length Value and Scale Factor) not set.");

            if (theLengthValue.HasValue) return theLengthValue.Value;
            if (!(theSourceValue > 0)) throw new ArgumentException(string.Format("Souce Value to less ({0} < 0.0).", theSourceValue));
            if (!theLengthValue.HasValue && !theScaleFactor.HasValue) return theSourceValue;

            if (theScaleFactor.HasValue) return theSourceValue * theScaleFactor.Value;

            return theSourceValue;
        }

        /// <summary>
        /// Any existing LayoutTransform is replaced by a group holding one uniform scale.
        /// </summary>
        private void ResizeCanvas(Canvas theCanvas, Double theTargetScaleFactor)
        {
            ScaleTransform theScale = new ScaleTransform(theTargetScaleFactor, theTargetScaleFactor);

            TransformGroup theCanvasTransform = new TransformGroup();
            theCanvasTransform.Children.Add(theScale);

            theCanvas.LayoutTransform = theCanvasTransform;
        }

        /// <summary>
        /// M11 and M22 are the horizontal and vertical scales of the transform matrix, so a 400 ×
        /// 300 canvas scaled by 0.5 gives a 200 × 150 image. Without a set transform the identity
        /// matrix leaves the size unchanged.
        /// </summary>
        private Size CalculateImageSize(Canvas theCanvas)
        {
            Double width = theCanvas.Width * theCanvas.LayoutTransform.Value.M11;
            Double height = theCanvas.Height * theCanvas.LayoutTransform.Value.M22;
            return new Size(width, height);
        }

        /// <summary>
        /// Arranging to the scaled size makes the canvas lay out with the new transform before it
        /// is rendered.
        /// </summary>
        private void RearrageCanvasToImageSize(Canvas theCanvas, Size theImageSize)
        {
            theCanvas.Arrange(new Rect(theImageSize));
        }

        private RenderTargetBitmap CreateImageBitmapFromCanvas(Canvas theCanvas, Size theImageSize)
        {
            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((Int32)theImageSize.Width, (Int32)theImageSize.Height, 96d, 96d, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(theCanvas);

            return renderTargetBitmap;
        }

        private void SaveBitmapAsFile(RenderTargetBitmap theBitmap, FileInfo theFileInfo, ImageFormats theTargetFormat)
        {
            BitmapEncoder encoder = this.GetBitmapEncoder(theTargetFormat);
            encoder.Frames.Add(BitmapFrame.Create(theBitmap));

            using(FileStream stream = File.Create(theFileInfo.FullName))
            {
                encoder.Save(stream);
            }
        }
        /// <summary>
        /// Values outside the six enum members, such as a cast byte, fall through to the exception.
        /// </summary>
        private BitmapEncoder GetBitmapEncoder(ImageFormats theFormat)
        {
            if (theFormat == ImageFormats.Bmp) return new BmpBitmapEncoder();
            if (theFormat == ImageFormats.Gif) return new GifBitmapEncoder();
            if (theFormat == ImageFormats.Jpg) return new JpegBitmapEncoder();
            if (theFormat == ImageFormats.Png) return new PngBitmapEncoder();
            if (theFormat == ImageFormats.Tif) return new TiffBitmapEncoder();
            if (theFormat == ImageFormats.Wmp) return new WmpBitmapEncoder();

            throw new ArgumentOutOfRangeException(string.Format("Get bitmap encoder failed, image format '{0}' not defined.", theFormat.ToString()));
        }

        public enum ImageFormats : byte
        {
            Bmp,
            Gif,
            Jpg,
            Png,
            Tif,
            Wmp
        }
    }
}
