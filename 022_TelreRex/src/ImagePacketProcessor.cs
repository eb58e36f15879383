/*
 * Turns an image packet body into the frame block class for its packet type, and returns null for
 * any type it does not handle. One flag carries state between calls: old Dahua key frames record
 * whether they were inverted, and later old Dahua delta frames reuse it. Results therefore depend
 * on the same instance seeing those packets in stream order.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class ImagePacketProcessor : IPacketProcessor
    {
        /// <summary>
        /// Stays false until an old Dahua key frame arrives, so deltas seen before any key frame
        /// are treated as not inverted.
        /// </summary>
        private bool _invertedDahuaServer;

        public TelreRexMessage Process([UsedImplicitly] PacketType packetType, byte[] body)
        {
            switch (packetType)
            {
                case PacketType.TelreRexPicture:
                    return new TelreRexPictureFrameBlock(body);
                case PacketType.Jpeg:
                    return new JpegFrameBlock(body);
                case PacketType.HikvisionKeyFrame:
                    return new HikvisionKeyFrameBlock(body);
                case PacketType.DahuaOldKeyFrame:
                    _invertedDahuaServer = false;
                    return new DahuaOldKeyFrameBlock(body, false);
                case PacketType.DahuaOldInvertedKeyFrame:
                    _invertedDahuaServer = true;
                    return new DahuaOldKeyFrameBlock(body, true);
                case PacketType.DahuaNewKeyFrame:
                    return new DahuaNewKeyFrameBlock(body);
                case PacketType.H264KeyFrame:
                    return new H264KeyFrameBlock(body, false);
                case PacketType.H264SubKeyFrame:
                    return new H264KeyFrameBlock(body, true);
                case PacketType.H265KeyFrame:
                    return new H265KeyFrameBlock(body, false);
                case PacketType.H265SubKeyFrame:
                    return new H265KeyFrameBlock(body, true);
                case PacketType.HikvisionDeltaFrame:
                    return new HikvisionDeltaFrameBlock(body);
                case PacketType.DahuaOldDeltaFrame:
                    // Copies the flag recorded by the latest old Dahua key frame.
                    return new DahuaOldDeltaFrameBlock(body, _invertedDahuaServer);
                case PacketType.DahuaNewDeltaFrame:
                    return new DahuaNewDeltaFrameBlock(body);
                case PacketType.H264DeltaFrame:
                    // The third argument ends up as the block's IsSingleDelta. It is true for the
                    // frame types and false for the one-delta packet types, whose images then
                    // report FromDeltaConnection as false.
                    return new H264DeltaFrameBlock(body, false, true);
                case PacketType.H264SubDeltaFrame:
                    return new H264DeltaFrameBlock(body, true, true);
                case PacketType.H264OneDeltaPacket:
                    return new H264DeltaFrameBlock(body, false, false);
                case PacketType.H264OneSubDeltaPacket:
                    return new H264DeltaFrameBlock(body, true, false);
                case PacketType.H265DeltaFrame:
                    return new H265DeltaFrameBlock(body, false, true);
                case PacketType.H265SubDeltaFrame:
                    return new H265DeltaFrameBlock(body, true, true);
                case PacketType.H265OneDeltaPacket:
                    return new H265DeltaFrameBlock(body, false, false);
                case PacketType.H265OneSubDeltaPacket:
                    return new H265DeltaFrameBlock(body, true, false);
                // Any other packet type, audio types included, yields null.
                default:
                    return null;
            }
        }
    }
}
