using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Video;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding
{
  /// <summary>
  /// The client's bitmap decoder. It hands each message to one of this assembly's image decoders,
  /// found by reflection: the one named after the message's codec type (HeatmapDecoder for
  /// ImageCodecType.Heatmap), else LibavDecoder, which decodes every codec of the codec library.
  /// </summary>
  public class WindowsMediaDecoder : IBitmapSourceDecoder
  {
    private const string DefaultDecoderName = "LibavDecoder";

    private readonly Dictionary<string, IImageDecoder<BitmapSource>> _decoders = typeof(WindowsMediaDecoder).Assembly
      .GetTypes()
      .Where(t => t.IsClass && !t.IsAbstract
                  && typeof(IImageDecoder<BitmapSource>).IsAssignableFrom(t)
                  && !typeof(IBitmapSourceDecoder).IsAssignableFrom(t))
      .ToDictionary(t => t.Name, t => (IImageDecoder<BitmapSource>)Activator.CreateInstance(t));

    public Task<BitmapSource> DecodeAsync(IVideoMessage encodedImage, TaskFactory bitmapSourceTaskFactory, CancellationToken cancellationToken)
      => GetDecoder(encodedImage).DecodeAsync(encodedImage, bitmapSourceTaskFactory, cancellationToken);

    public BitmapSource Decode(IVideoMessage encodedImage)
      => GetDecoder(encodedImage).Decode(encodedImage);

    /// <summary>
    /// A null message goes to the default decoder, which answers it with null.
    /// </summary>
    private IImageDecoder<BitmapSource> GetDecoder(IVideoMessage encodedImage)
    {
      if (encodedImage != null && _decoders.TryGetValue(encodedImage.ImageCodecType + "Decoder", out var decoder))
        return decoder;

      return _decoders[DefaultDecoderName];
    }
  }
}
