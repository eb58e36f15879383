using ConfigGUI.Model.Video;
using TelreRex.Analytics.SDK;
using TelreRex.Codec;
using TelreRex.Play.Libav;
using Xunit;

namespace ConfigGUI.Tests;

/// <summary>
/// A channel's video source in the player: each frame becomes a VideoMessage whose codec
/// picks the decoder, and VideoIndexFixer numbers the frames for the player's queue.
/// </summary>
public class VideoMessageTests
{
    private static VideoMessage Frame(TelreRex.Analytics.SDK.ImageCodecType codec, bool isKeyFrame = true) =>
        new(new FrameResponseObject
        {
            Image = new CompressedData { ImageCodecType = codec, IsKeyFrame = isKeyFrame, Data = new byte[] { 0, 0, 1 } }
        });

    [Theory]
    [InlineData(TelreRex.Analytics.SDK.ImageCodecType.H265, CodecType.H265)]
    [InlineData(TelreRex.Analytics.SDK.ImageCodecType.H264, CodecType.H264)]
    [InlineData(TelreRex.Analytics.SDK.ImageCodecType.Jpeg, CodecType.MJPEG)]
    public void AnAnalyticsFrameReachesTheDecoderOfItsCodec(TelreRex.Analytics.SDK.ImageCodecType codec, CodecType decoder) =>
        Assert.Equal(decoder, Frame(codec).ImageCodecType.ToCodecType());

    [Fact]
    public void ACodecThePlayerDoesNotKnowIsRefused() =>
        Assert.Throws<ArgumentOutOfRangeException>(() => Frame(TelreRex.Analytics.SDK.ImageCodecType.Mpeg4));

    [Fact]
    public void KeyFramesKeepRisingAndDeltaFramesCountFromTheirKeyFrame()
    {
        var fixer = new VideoIndexFixer();
        var first = Frame(TelreRex.Analytics.SDK.ImageCodecType.H264);
        var delta = Frame(TelreRex.Analytics.SDK.ImageCodecType.H264, isKeyFrame: false);
        var second = Frame(TelreRex.Analytics.SDK.ImageCodecType.H264);
        first.KeyFrameIdx = delta.KeyFrameIdx = second.KeyFrameIdx = 5;

        fixer.Make(first);
        fixer.Make(delta);
        fixer.Make(second);

        Assert.Equal((5, 0), (first.KeyFrameIdx, first.DeltaFrameIndex));
        Assert.Equal(1, delta.DeltaFrameIndex);
        Assert.Equal((6, 0), (second.KeyFrameIdx, second.DeltaFrameIndex));
    }
}
