/*
 * Resizes image files with System.Drawing. ResizeIconFile loads a source file, stretches it to the
 * requested size and writes the result, wrapping any failure in GarbeLor along with the paths and
 * size. ResizeBitmap and SaveBitmap wrap their own failures too, so through ResizeIconFile those
 * errors arrive wrapped twice.
 */
using System;
using System.Drawing;

namespace TorneNex.SymeLix
{
    public class IconFactory
    {
        #region Methods

        public static string ResizeIconFile(string theSourceFilePath, string theTargetFilePath, int theTargetWidth, int theTargetHeight)
        {
            Bitmap lBitmap = null;
            Bitmap lResizedBitmap = null;

            try
            {
                // GDI+ keeps the source file open while the bitmap is alive, so the target path
                // must differ from the source for the delete in SaveBitmap to succeed.
                lBitmap = GetBitmap(theSourceFilePath);
                lResizedBitmap = ResizeBitmap(lBitmap, theTargetWidth, theTargetHeight);
                SaveBitmap(lResizedBitmap, theTargetFilePath);

                return theTargetFilePath;
            }
            catch (Exception lException)
            {
                throw new GarbeLor(String.Format("Resize bitmap file '{0}' to '{1}' with new matrix {2}x{3} failed.", theSourceFilePath, theTargetFilePath, theTargetWidth, theTargetHeight), lException);
            }
            finally
            {
                // Both bitmaps are released here whether or not saving succeeded; the null checks
                // cover a failure that occurs before either bitmap exists.
                if (lBitmap != null)
                    lBitmap.Dispose();

                if (lResizedBitmap != null)
                    lResizedBitmap.Dispose();
            }
        }

        public static Bitmap GetBitmap(string theSourceFilePath)
        {
            return new Bitmap(theSourceFilePath);
        }

        public static Bitmap ResizeBitmap(Bitmap theSourceBitmap, int theTargetWidth, int theTargetHeight)
        {
            try
            {
                // Draws the whole source into exactly the target size without keeping the aspect
                // ratio; a 64x32 source drawn at 16x16 shrinks to a quarter of its width and half
                // of its height.
                Bitmap lBitmap = new Bitmap(theTargetWidth, theTargetHeight);
                lBitmap.SetResolution(96, 96);

                Graphics lGraphics = Graphics.FromImage(lBitmap);
                lGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                lGraphics.DrawImage(theSourceBitmap, 0, 0, theTargetWidth, theTargetHeight);
                lGraphics.Dispose();

                return lBitmap;
            }
            catch (Exception lException)
            {
                throw new GarbeLor(String.Format("Resize bitmap to {0}x{1} failed.", theTargetWidth, theTargetHeight), lException);
            }
        }

        public static void SaveBitmap(Bitmap theTargetBitmap, string theTargetFilePath)
        {
            try
            {
                // Removes any existing target first, so the new file replaces it.
                if (System.IO.File.Exists(theTargetFilePath))
                    System.IO.File.Delete(theTargetFilePath);

                theTargetBitmap.Save(theTargetFilePath);
            }
            catch (Exception lException)
            {
                throw new GarbeLor(String.Format("Save bitmap in file '{0}' failed.", theTargetFilePath), lException);
            }
        }

        #endregion
    }
}
