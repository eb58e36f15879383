using System;
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources;

// 022's TelreRex.ImageCodecType would be found first, in the enclosing namespace TelreRex.
using ImageCodecType = global::TelreRex.Analytics.Core.ImageCodecType;

/// <summary>
/// Record equality compares RawData by array, offset and count, not bytes.
/// </summary>
public record MediaCamera3DPacket(
    DateTime Timestamp,
    RasterImage Color,
    RasterImage Depth,
    bool IsKeyFrame,
    int KeyFrameID,
    ImageCodecType CodecType,
    ArraySegment<byte> RawData);
