/*
 * Paints a HeatMapData grid into a frozen Pbgra32 WriteableBitmap. It asks the supplied colour
 * picker for each cell's colour and writes that colour straight into the locked back buffer, row
 * by row.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding.HeatMap
{
  public static class HeatMapBitmapHelper
  {
    public static unsafe BitmapSource GetHeatMap(HeatMapData heatMapData, PickColorDelegate pickColorFunction)
    {
      int width  = heatMapData.Width;
      int height = heatMapData.Height;

      var data = heatMapData.GetData();
      var bmp = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

      try
      {
        bmp.Lock();

        var stride = bmp.BackBufferStride;
        var pointer = bmp.BackBuffer;
          
        for (var y = 0; y < height; y++)
        {
          // Bitmap rows start at y × BackBufferStride, which can be larger than width × 4, while
          // the data index runs on without gaps as y × width + x.
          var rowPointer = pointer + y * stride;
          for (int x = 0, index = (y * width); x < width; x++, index++)
          {
            var ptr = rowPointer + x * 4;
            int bgra = ToBGRA(pickColorFunction(data[index]));
            *(int*) ptr = bgra;
          }
        }
      }
      finally
      {
        bmp.Unlock();
      }
      bmp.Freeze();
      return bmp;
      
      // On little-endian machines this int is stored as the bytes B, G, R, A, which is the Pbgra32
      // order.
      static int ToBGRA(Color color) => ((int)color.A << 24) | ((int)color.R << 16) | ((int)color.G << 8) | (int)color.B; 
    }
  }
}
