/*
 * Lets the generic image queue read each VideoMessage's timestamp, key-frame flag and key-frame
 * index directly from its fields.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1
{
    class TelreRexImageQueue : ImageQueue<VideoMessage>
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
}
