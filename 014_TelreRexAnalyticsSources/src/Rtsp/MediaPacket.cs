/*
 * Carries one frame's timestamp, image, key-frame flag and ID, codec type and raw bytes together.
 */
using TelreRex.Analytics.Core;
using System;

namespace TelreRex.Analytics.Sources.Rtsp
{
    public record MediaPacket(
        DateTime Timestamp,
        RasterImage Image,
        bool IsKeyFrame,
        int KeyFrameID,
        ImageCodecType CodecType,
        ArraySegment<byte> RawData);
}
