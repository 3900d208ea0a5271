/*
 * Composes a location image from a picture, a shared location plan and a marker, on a white canvas
 * 656 pixels wide. The canvas is as tall as the taller of the picture and the plan. The picture
 * sits at the top left and the plan at the bottom right. The marker is placed over a point given
 * as fractions of the plan's size, so its bottom centre lands on that point. CreateBitmap reads
 * all three files again on each call and must set the parts before composing, because the canvas
 * height reads the picture and the plan. The result is either returned or saved to a file.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TorneNex.SymeLix
{
    public class LocationImageCreator : ImageCreator
    {
        #region Data

        private BitmapFrame LocationPlan { get; set; }
        private BitmapFrame LocationMarker { get; set; }
        private Point LocationMarkerPosition { get; set; }
        private BitmapFrame LocationPicture { get; set; }
        private string LocationPictureFileName { get; set; }
        private BitmapFrame LocationImage { get; set; }
        private int LocationImageWidth { get; set; }
        /// <summary>
        /// Derived from the loaded bitmaps, so it is valid only after the picture and the plan have
        /// been read.
        /// </summary>
        private int LocationImageHeight
        {
            get
            {
                return LocationPicture.PixelHeight > LocationPlan.PixelHeight ? LocationPicture.PixelHeight : LocationPlan.PixelHeight;
            }
        }

        #endregion

        public LocationImageCreator(string theLocationPictureFileName)
        {
            LocationPictureFileName = theLocationPictureFileName;
            // Looked up once per creator; the position is multiplied by the plan's pixel size, so
            // it is read as fractions of the plan.
            LocationMarkerPosition = MedicalRecordProvider.Instance.GetLocationPicturePosition(theLocationPictureFileName);
            LocationImageWidth = 656;
        }

        public BitmapSource Create()
        {
            try
            {
                return CreateBitmap();
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Create location bitmap related to location picture file '{0}' failed.", LocationPictureFileName), inner);
            }
        }

        public void Create(string theFilePath)
        {
            try
            {
                SaveBitmap(CreateBitmap(), theFilePath);
            }
            catch (Exception inner)
            {
                throw new GarbeLor(string.Format("Create location image file '{0}' related to location picture file '{1}' failed.", theFilePath, LocationPictureFileName), inner);
            }
        }

        private BitmapSource CreateBitmap()
        {
            SetLocationBitmapParts();
            DrawingVisual aLocationComposition = ComposeLocationBitmap();
            return RenderLocationBitmap(aLocationComposition);
        }
        private void SetLocationBitmapParts()
        {
            LocationPicture = ReadLocationPicture();
            // The picture and the plan are read before the container is created, because the
            // container's height depends on both.
            LocationPlan = ReadLocationPlan();
            LocationMarker = ReadLocationMarker();
            LocationImage = CreateLocationImageContainer();
        }
        private DrawingVisual ComposeLocationBitmap()
        {
            DrawingVisual aBitmapImage = new DrawingVisual();
            using (DrawingContext aBitmapContext = aBitmapImage.RenderOpen())
            {
                // At 96 dpi, one unit equals one pixel, so each bitmap is drawn at its native
                // size; a picture wider than 656 pixels is clipped, and the plan is drawn over it
                // where they overlap.
                aBitmapContext.DrawImage(LocationImage, new Rect(0, 0, LocationImageWidth, LocationImageHeight));
                aBitmapContext.DrawImage(LocationPicture, new Rect(0, 0, LocationPicture.PixelWidth, LocationPicture.PixelHeight));
                aBitmapContext.DrawImage(LocationPlan, new Rect(LocationImageWidth - LocationPlan.PixelWidth, LocationImageHeight - LocationPlan.PixelHeight, LocationPlan.PixelWidth, LocationPlan.PixelHeight));
                // Example: with a 656x400 canvas, a 200x150 plan, position (0.5, 0.2) and a 20x30
                // marker, x = 456+100-10 = 546 and y = 250+30-30 = 250, so the marker's bottom
                // centre is at (556, 280).
                aBitmapContext.DrawImage(LocationMarker, new Rect(LocationImageWidth - LocationPlan.PixelWidth + LocationMarkerPosition.X * LocationPlan.PixelWidth - 0.5*LocationMarker.PixelWidth, LocationImageHeight - LocationPlan.PixelHeight + LocationMarkerPosition.Y * LocationPlan.PixelHeight - LocationMarker.PixelHeight, LocationMarker.PixelWidth, LocationMarker.PixelHeight));
            }

            return aBitmapImage;
        }

        private RenderTargetBitmap RenderLocationBitmap(DrawingVisual theDrawingVisual)
        {
            // The output takes the container's pixel size, so the composition fills it exactly.
            RenderTargetBitmap aBitmap = new RenderTargetBitmap(LocationImage.PixelWidth, LocationImage.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            aBitmap.Render(theDrawingVisual);

            return aBitmap;
        }

        private BitmapFrame ReadLocationPicture()
        {
            System.IO.FileInfo aFile = new System.IO.FileInfo(string.Format("{0}\\Notfallorte\\{1}", PathProvider.Instance.ImagesRootDirectoryPath, LocationPictureFileName));

            return BitmapFactory.GetBitmap(aFile.FullName);
        }

        private BitmapFrame ReadLocationPlan()
        {
            System.IO.FileInfo aFile = new System.IO.FileInfo(string.Format("{0}\\Notfallorte\\LocationPlan.png", PathProvider.Instance.ImagesRootDirectoryPath));

            return BitmapFactory.GetBitmap(aFile.FullName);
        }

        private BitmapFrame ReadLocationMarker()
        {
            System.IO.FileInfo aFile = new System.IO.FileInfo(string.Format("{0}\\Notfallorte\\LocationMarker.png", PathProvider.Instance.ImagesRootDirectoryPath));

            return BitmapFactory.GetBitmap(aFile.FullName);
        }
        private BitmapFrame CreateLocationImageContainer()
        {
            // The stride assumes 32 bits per pixel, rounded up to whole 32-bit words, e.g. 656
            // pixels give 2624 bytes per row; the picture's format must therefore be a 32-bit one
            // for the buffer to match.
            BitmapSource aBitmapSource = BitmapSource.Create(LocationImageWidth, LocationImageHeight, 96, 96, LocationPicture.Format, null, CreateWhitePixels(LocationImageWidth * LocationImageHeight), ((LocationImageWidth * 32 + 31) & ~31) / 8);
            return BitmapFrame.Create(aBitmapSource);
        }
    }
}
