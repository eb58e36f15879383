/*
 * Pairs a received video message with the reusable block its picture was decoded into, and copies
 * that picture into a caller's image. FillImage hands the decoder a callback that gets the decoded
 * width and height, records the displayed size, runs the caller's hook, and sizes the image before
 * the decoder writes into it. Live instances are tracked in a shared trace counter, raised here
 * and lowered by the finalizer.
 */
using System;
using System.Drawing;
using System.Threading;
using JetBrains.Annotations;
using TelreRex.Play.Rendering;
using TelreRex.Play.Tracing;
using TelreRex.Play.Video;

namespace TelreRex.Play.Decoding;

public class DecodedFrameWrapper<TDec> where TDec : IFrameHandle
{
public IVideoMessage RawFrame { get; }

public Size OriginalFrameSize { get; private set; }

internal TDec DecodedFrame { get; }

public DecodedFrameWrapper ([NotNull] IVideoMessage rawFrame, [NotNull] TDec decodedData)
{
    Interlocked.Increment (ref TraceLifeObjectsCounter.DecodedFrameWrappersCount);
    RawFrame = rawFrame ?? throw new ArgumentNullException (nameof (rawFrame));
    DecodedFrame = decodedData ?? throw new ArgumentNullException (nameof (decodedData));
}

~DecodedFrameWrapper ()
{
    Interlocked.Decrement (ref TraceLifeObjectsCounter.DecodedFrameWrappersCount);
}

public void FillImage ([NotNull] IImageHolder image, Action beforeGrab, bool optimizePerformance, bool wideRange)
{
    if ( image == null )
    {
        throw new ArgumentNullException (nameof (image));
    }

    DecodedFrame.GrabSource (
        (w, h) =>
        {
            OriginalFrameSize = GetOriginalSize (w, h);
            beforeGrab ();
            Size grabSize = GetGrabSize (OriginalFrameSize);
            image.Ensure (grabSize.Width, grabSize.Height);
            return image;
        }, RawFrame.IsInvertedColors, optimizePerformance, wideRange);
}

private static Size GetOriginalSize (int decodedWidth, int decodedHeight)
{
    // A decoded size of exactly 704 by 288 is reported as 704 by 576; any other size passes
    // through unchanged.
    if ( decodedWidth == 704 && decodedHeight == 288 )
    {
        decodedHeight *= 2;
    }

    return new Size (decodedWidth, decodedHeight);
}

/// <summary>
/// Subclasses may grab at a different size; by default the image gets the full original size.
/// </summary>
protected virtual Size GetGrabSize (Size originalFrameSize)
{
    return originalFrameSize;
}
}
