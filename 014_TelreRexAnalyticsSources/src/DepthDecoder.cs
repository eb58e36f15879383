/*
 * Decodes depth images carried in the SEI user data of video frames. Each Decode extracts the
 * payload with NalUnitParser, feeds it to a stream decoder created on first use, and grabs the
 * decoded picture into a new BGR24 image; any failed step gives null.
 */
using System;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core;
using TelreRex.Codec;

namespace TelreRex.Analytics.Sources;

public class DepthDecoder : IDisposable
{
    /// <summary>
    /// Always Hevc, whatever codec carried the SEI data.
    /// </summary>
    private readonly CodecType _codecType = CodecType.Hevc;
    private StreamDepthDecoder? _decoder;



    #region Implementation of IDisposable

    public void Dispose() => _decoder?.Dispose();

    #endregion

    public RasterImage? Decode(ArraySegment<byte> h264FrameSeiSegment)
    {
        InitializeDecoder(_codecType);

        if (!NalUnitParser.ReadSeiData(h264FrameSeiSegment, out var seiData))
            return null;

        if (!_decoder!.Decode(seiData))
            return null;
        
        return GrabSource();
    }

    /// <summary>
    /// Creates the decoder on the first call and replaces it only if the codec changes.
    /// </summary>
    protected void InitializeDecoder(CodecType codecType)
    {
        if (_decoder is null || _decoder.CodecType != codecType)
        {
            _decoder?.Dispose();
            _decoder = new StreamDepthDecoder(codecType);
        }
    }

    private RasterImage? GrabSource()
    {
        RasterImage? image = null;

        // The callback allocates the target image at the size the decoder reports; if no frame
        // comes back, that image is disposed and null returned.
        var frame = StreamDecoderEx.GrabSource(_decoder!, delegate(int width, int height, PixelFormat format)
        {
            image = RasterImage.CreateBgr24(width, height);
            return FrameHelper.ToDecodedFrame(image);
        });

        if (frame is not null) return image;

        image?.Dispose();
        return null;
    }
}
