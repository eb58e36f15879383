/*
 * Adapts the generic image queue to VideoMessage by supplying each frame's timestamp, key-frame
 * flag and key-frame index to the base queue.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

internal class TelreRexImageQueue : ImageQueue<VideoMessage>
{
    protected override DateTime Timestamp(VideoMessage image)
    {
        return image.Timestamp;
    }

    protected override bool IsKeyFrame(VideoMessage image)
    {
        return image.IsKeyFrame;
    }

    protected override int GetKeyIndex(VideoMessage image)
    {
        return image.KeyFrameIdx;
    }
}
