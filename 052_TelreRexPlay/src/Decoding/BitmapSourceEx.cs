/*
 * Turns encoded image bytes into WPF bitmaps. Decode loads them through a BitmapImage that reads
 * the whole stream at once and is then frozen. DecodeToWriteableBitmap builds on Decode and
 * returns an editable copy in 32-bit premultiplied BGRA.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding
{
  internal static class BitmapSourceEx
  {
    public static BitmapSource Decode(byte[] encodedImage)
    {
      if (encodedImage == null || encodedImage.Length == 0)
        return null;

      try
      {
        var src = new BitmapImage();
        using (var mem = new MemoryStream(encodedImage, false))
        {
          using (var wrapper = new WrappingStream(mem))
          {
            src.BeginInit();
            // OnLoad makes EndInit read every pixel now, so both streams can be disposed when
            // their using blocks end.
            src.CacheOption = BitmapCacheOption.OnLoad;
            src.StreamSource = wrapper;
            src.EndInit();
          }
        }
        // Freezing lets the decoded bitmap be used from threads other than the one that created
        // it.
        src.Freeze();
        
        return src;
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.WriteLine(e);
        return null;
      }
    }

    public static BitmapSource DecodeToWriteableBitmap(byte[] encodedImage)
    {
      var decoded = Decode(encodedImage);
      if (decoded == null)
        return null;
      var src = new WriteableBitmap(new FormatConvertedBitmap(decoded, System.Windows.Media.PixelFormats.Pbgra32, null, 0));
      int width = src.PixelWidth;
      int height = src.PixelHeight;
      // Pbgra32 is 32 bits per pixel, so each row is width × 4 bytes and one int holds one pixel.
      int bytesPerPixel = src.Format.BitsPerPixel / 8;
      int stride = src.PixelWidth * bytesPerPixel;
      int[] pixels = new int[width * height];
      src.CopyPixels(pixels, stride, 0);
      src.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, 0);
      return src;
    }
  }
}
