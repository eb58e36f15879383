/*
 * Adapts two sources of images, a TelreRexImage and an analytics FrameResponseObject, into one
 * video message type. Each constructor copies the key-frame flag, the colour-inversion flag, the
 * timestamp and the payload. Each maps its own codec enum onto the playback ImageCodecType through
 * a separate switch, and any value not listed throws ArgumentOutOfRangeException. The response
 * constructor also keeps the overlay and stores the whole response in Tag.
 */
using System;
using JetBrains.Annotations;
using TelreRex;
using TelreRex.Analytics.SDK;
using TelreRex.Play;
using TelreRex.Play.Decoding;
using TelreRex.Play.Video;
using ImageCodecType = TelreRex.Play.Decoding.ImageCodecType;
using IFrameQueueItem = TelreRex.Analytics.Sources.TelreRex.IFrameQueueItem;

namespace ConfigGUI.Model.Video;

public class VideoMessage : IVideoMessage, IChannelMessage, IIndexFrame, IFrameQueueItem
{
    public int KeyFrameIdx { get; set; }
    public int DeltaFrameIndex { get; set; }
    public bool IsKeyFrame { get; }
    public bool IsInvertedColors { get; }
    public ImageCodecType ImageCodecType { get; }
    public IntPtr DecoderParameters => IntPtr.Zero;
    public IFrameData Data { get; }
    public OverlayImageDescriptor Overlay { get; }
    public DateTime Timestamp { get; }
    public bool HasAlarm => false;
    public ChannelMessageType MessageType { get; }
    public Crop Crop { get; }
    public object? Tag { get; }

    public VideoMessage([NotNull] TelreRexImage image)
    {
        IsKeyFrame = image.IsKeyFrame;
        KeyFrameIdx = image.KeyFrameIdx;
        IsInvertedColors = image.IsInvertedColors;
        Timestamp = image.Timestamp;
        Data = FrameDataFactory.FromBytes(image.Data);
        ImageCodecType = GetCodecType(image.ImageCodecType);
    }

    /// <summary>
    /// Every listed TelreRex codec maps to the playback member of the same name.
    /// </summary>
    private static ImageCodecType GetCodecType(TelreRex.ImageCodecType codecType) => codecType switch
    {
        TelreRex.ImageCodecType.Unknown => ImageCodecType.Unknown,
        TelreRex.ImageCodecType.H264 => ImageCodecType.H264,
        TelreRex.ImageCodecType.H265 => ImageCodecType.H265,
        TelreRex.ImageCodecType.Jpeg => ImageCodecType.Jpeg,
        TelreRex.ImageCodecType.Hevc => ImageCodecType.Hevc,
        TelreRex.ImageCodecType.AV1 => ImageCodecType.AV1,
        _ => throw new ArgumentOutOfRangeException(),
    };

    /// <summary>
    /// KeyFrameIdx and DeltaFrameIndex stay 0 here, so FrameComparer treats every message built
    /// this way as equal.
    /// </summary>
    public VideoMessage(FrameResponseObject response)
    {
        CompressedData image = response.Image;
        IsKeyFrame = image.IsKeyFrame;
        IsInvertedColors = image.IsInvertedColors;
        Timestamp = image.Timestamp;
        Data = FrameDataFactory.FromBytes(image.Data);
        Tag = response;
        Overlay = response.Overlay;
        ImageCodecType = GetCodecType(image.ImageCodecType);
    }

    /// <summary>
    /// SDK H265 maps to Hevc rather than H265, and SDK values other than these four throw.
    /// </summary>
    private static ImageCodecType GetCodecType(TelreRex.Analytics.SDK.ImageCodecType codecType) => codecType switch
    {
        TelreRex.Analytics.SDK.ImageCodecType.H264 => ImageCodecType.H264,
        TelreRex.Analytics.SDK.ImageCodecType.Jpeg => ImageCodecType.Jpeg,
        TelreRex.Analytics.SDK.ImageCodecType.H265 => ImageCodecType.Hevc,
        TelreRex.Analytics.SDK.ImageCodecType.AV1 => ImageCodecType.AV1,
        _ => throw new ArgumentOutOfRangeException(),
    };
}
