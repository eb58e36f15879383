/*
 * Decodes heat map video messages into a coloured BitmapSource; the payload is a width, a height
 * and a grid of floats. Both entry points reject empty messages, parse the payload with
 * GetHeatmapData and render it through HeatMapBitmapHelper with a shared blue-to-red colour scale.
 * The async path runs the rendering on the supplied task factory.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.Play.Decoding.HeatMap;
using TelreRex.Play.Video;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelreRex.Play.Decoding
{
  // ReSharper disable once UnusedType.Global
  internal class HeatmapDecoder : IImageDecoder<BitmapSource>
  {
    [UsedImplicitly]
    public Task<BitmapSource> DecodeAsync(IVideoMessage encodedImage,
      TaskFactory bitmapSourceTaskFactory,
      CancellationToken cancellationToken)
    {
      if (encodedImage?.Data.IsNullOrEmpty() != false)
        return Task.FromResult<BitmapSource>(null);

      HeatMapData heatmapData = GetHeatmapData(encodedImage);
      if (heatmapData == null)
        return Task.FromResult<BitmapSource>(null);

      // Parsing happens on the caller's thread and only the per-pixel colouring goes to the
      // factory; the token can only stop that work before it starts.
      return bitmapSourceTaskFactory.StartNew(() => DecodeHeatmap(heatmapData), cancellationToken);
    }

    [UsedImplicitly]
    public BitmapSource Decode(IVideoMessage encodedImage)
    {
      if (encodedImage?.Data.IsNullOrEmpty() != false)
        return null;

      HeatMapData heatmapData = GetHeatmapData(encodedImage);
      if (heatmapData == null)
        return null;

      return DecodeHeatmap(heatmapData);
    }

    /// <summary>
    /// The stops run from blue for the lowest values through cyan, lime and yellow to red, placed
    /// at 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    private static readonly HeatMapColorSchemeFunction HeatMapColorSchemeFunction = new (new[]
    {
      Colors.Blue,
      Colors.Cyan,
      Colors.Lime,
      Colors.Yellow,
      Colors.Red
    });

    private static BitmapSource DecodeHeatmap([NotNull] HeatMapData heatmapData)
    {
      return HeatMapBitmapHelper.GetHeatMap(heatmapData, HeatMapColorSchemeFunction.PickColor);
    }

    [CanBeNull]
    private static unsafe HeatMapData GetHeatmapData([NotNull] IVideoMessage encodedImage)
    {
      
      switch (encodedImage.Data)
      {
        case SafeNativeMemoryHandle handle:
          return Extract((byte*)handle.DangerousGetHandle(), long.MaxValue);
        case SoHArray arr:
        {
          byte[] bytes = arr.ToArray();
          fixed (byte* data = bytes)
            return Extract(data, bytes.Length);
        }
      }
      return null;

      HeatMapData Extract(byte* ptr, long length)
      {
        try
        {
          // The layout is a 4-byte width, a 4-byte height, then width × height 4-byte floats in
          // row order; a 2×3 grid needs 8 + 6 × 4 = 32 bytes.
          if (length < 8)
            return null;
          int width = *(int*)ptr;
          ptr += 4;
          int height = *(int*)ptr;
          ptr += 4;
          if (width < 0 || height < 0)
            return null;
          long count = (long)width * height;
          // The count is a long, so width × height cannot overflow int before this check.
          if (count > int.MaxValue || count * sizeof(float) > length - 8)
            return null;
          var data = new float [(int)count];
          System.Runtime.InteropServices.Marshal.Copy((IntPtr) ptr, data, 0, data.Length);
          return new HeatMapData(data, width, height);
        }
        catch (Exception)
        {
          return null;
        }
      }
    }
  }
}
