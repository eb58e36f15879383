using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding
{
  /// <summary>
  /// Decodes a video message (a frame, a picture or heat-map data) into a WPF bitmap.
  /// </summary>
  public interface IBitmapSourceDecoder : IImageDecoder<BitmapSource>
  {
  }
}
