/*
 * Decodes the image at the given path or URI and returns its first frame. new Uri rejects a
 * relative path with UriFormatException.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace TorneNex.SymeLix
{
  public class BitmapFactory
  {
    public static BitmapFrame GetBitmap( string theSourceFilePath )
    {
      return BitmapDecoder.Create
      (
        new Uri( theSourceFilePath ),
        BitmapCreateOptions.None,
        BitmapCacheOption.Default
      ).Frames.First();
    }
  }
}
