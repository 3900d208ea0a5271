/*
 * Helpers for raw bitmaps: one fills a pixel buffer with every bit set, and the other writes any
 * BitmapSource to a file as a single-frame PNG.
 */
#region Using Directives

using System.Windows;
using System.Windows.Media.Imaging;

using System.IO;

#endregion

namespace TorneNex.SymeLix
{
    public class ImageCreator
    {
        #region Methods

        public uint[] CreateWhitePixels(int theNumberOfPixels)
        {
            uint[] lPixels = new uint[theNumberOfPixels];
            for (int lIndex = 0; lIndex < lPixels.Length; lIndex++)
            {
                // uint.MaxValue sets all four bytes to 255, which is opaque white in a 32-bit
                // Bgra32 layout. A 4x3 image needs 12 pixels; an argument of 0 returns an empty
                // array.
                lPixels[lIndex] = uint.MaxValue;
            }
            return lPixels;
        }

        public void SaveBitmap(BitmapSource theBitmap, string theFilePath)
        {
            // FileMode.Create overwrites an existing file, and using closes the stream even when
            // encoding fails.
            using (FileStream lStream = new FileStream(theFilePath, FileMode.Create))
            {
                PngBitmapEncoder lPngEncoder = new PngBitmapEncoder();
                lPngEncoder.Frames.Add(BitmapFrame.Create(theBitmap));
                lPngEncoder.Save(lStream);
            }
        }

        #endregion
    }
}
