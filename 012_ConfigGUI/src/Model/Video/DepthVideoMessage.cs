/*
 * Wraps a depth image taken from a packet's extra data as a video message. The timestamp and frame
 * indices are copied from the packet, and the codec is fixed to Depth. The image bytes become the
 * message's frame data, optionally after RBSP decoding.
 */
using System;
using JetBrains.Annotations;
using TelreRex;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;
using ImageCodecType = TelreRex.Play.Decoding.ImageCodecType;
using IFrameQueueItem = TelreRex.Analytics.Sources.TelreRex.IFrameQueueItem;

namespace ConfigGUI.Model.Video;

public sealed class DepthVideoMessage : IVideoMessage, IChannelMessage, IIndexFrame, IFrameQueueItem
{
    public int KeyFrameIdx { get; set; }
    public int DeltaFrameIndex { get; set; }
    public DateTime Timestamp { get; internal set; }
    public bool IsKeyFrame { get; }
    public bool IsInvertedColors { get; }
    public ImageCodecType ImageCodecType { get; }
    public IntPtr DecoderParameters => IntPtr.Zero;
    public bool HasAlarm => false;
    public ChannelMessageType MessageType { get; }
    public Crop Crop { get; }
    public object? Tag { get; }
    public IFrameData Data { get; }

    public DepthVideoMessage(DepthData packetExtraData, VideoAnalyticsPacket packet, bool needRbspConvert = true)
    {
        Timestamp = packet.Timestamp;
        KeyFrameIdx = packet.KeyFrameIdx;
        DeltaFrameIndex = packet.DeltaFrameIndex;
        // Every depth message is flagged as a key frame, whatever indices the packet carries.
        IsKeyFrame = true;
        IsInvertedColors = false;
        ImageCodecType = ImageCodecType.Depth;
        // With the default true, the stored bytes go through RbspConversion.Decode first; pass
        // false only when DepthImage already holds the bytes to use as they are.
        byte[] depthImage = needRbspConvert ? RbspConversion.Decode(packetExtraData.DepthImage) : packetExtraData.DepthImage;
        Data = FrameDataFactory.FromBytes(depthImage);
    }
}
