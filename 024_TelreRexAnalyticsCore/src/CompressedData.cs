/*
 * Carries one encoded image with its codec, timestamp, frame flags and key frame index.
 */
using TelreRex.Analytics.Core.Services;
using System;

namespace TelreRex.Analytics.Core;

public class CompressedData
{
    public int KeyFrameIdx { get; set; }
    public DateTime Timestamp { get; set; }
    public bool IsInvertedColors { get; set; }
    public bool IsKeyFrame { get; set; }
    public bool IsSubstream { get; set; }

    public ImageCodecType ImageCodecType { get; set; }

    /// <summary>
    /// A view into a byte array, possibly starting at a non-zero offset.
    /// </summary>
    public ArraySegment<byte> Data { get; set; }
}
