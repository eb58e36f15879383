using System;
using TelreRex.Codec;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;

namespace TelreRex.Play.Libav;

/// <summary>
/// A frame as the decoder left it, converted to BGRA into an image holder when it is grabbed; the
/// pipeline keeps a pool of them.
/// </summary>
public sealed class Bgra : AVFrameHandle, IFrameHandle
{
    public bool GrabSource(Func<int, int, IImageHolder> action, bool isInvertedColors, bool optimizePerformance, bool wideRange)
    {
        var options = GrabOptions.None;
        if (isInvertedColors)
        {
            options |= GrabOptions.InvertedColors;
        }

        if (optimizePerformance)
        {
            options |= GrabOptions.PerformanceHint;
        }

        if (wideRange)
        {
            options |= GrabOptions.WideRange;
        }

        return StreamDecoderEx.GrabSource(this, (width, height, _) =>
        {
            var image = action(width, height);
            return new DecodedFrame
            {
                Width = image.Width,
                Height = image.Height,
                PixelFormat = PixelFormat.Bgra,
                Data0 = image.Data,
                Stride0 = image.Stride,
            };
        }, options, out _);
    }
}
