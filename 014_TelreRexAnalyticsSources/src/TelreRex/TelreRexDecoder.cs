using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Codec;

namespace TelreRex.Analytics.Sources.TelreRex;

/// <summary>
/// Decodes the compressed pictures of a stream (the video server's, or a camera's over RTSP) with
/// the codec, into rasters for the analytics: gray for ConvertDownsampledGraySource, else BGR.
/// The decoder is made for the stream's codec and made anew when the codec changes.
/// </summary>
public class TelreRexDecoder : IDisposable
{
    protected IStreamDecoder _decoder;

    public TelreRexDecoder(ProcessorSource processor)
    {
        Processor = processor;
    }

    public ProcessorSource Processor { get; }

    /// <summary>
    /// The picture of a video-server frame, or null while the decoder has none (a delta frame
    /// before the first key frame, or a codec the decoder lacks).
    /// </summary>
    public RasterImage Decompress(TelreRexImage image)
    {
        var codec = image.ImageCodecType switch
        {
            global::TelreRex.ImageCodecType.H264 => CodecType.H264,
            global::TelreRex.ImageCodecType.H265 => CodecType.H265,
            global::TelreRex.ImageCodecType.Mjpeg => CodecType.MJPEG,
            global::TelreRex.ImageCodecType.Mpeg4 => CodecType.MPEG4,
            _ => CodecType.None
        };
        if (codec == CodecType.None)
            return null;

        InitializeDecoder(codec);
        return DecodeChunk(image.Data) ? GrabSource() : null;
    }

    protected void InitializeDecoder(CodecType codecType)
    {
        if (_decoder is not null && _decoder.CodecType == codecType)
            return;
        _decoder?.Dispose();
        _decoder = new StreamDecoder(codecType, IntPtr.Zero);
    }

    protected bool DecodeChunk(ArraySegment<byte> chunk) =>
        chunk.Count > 0 && _decoder.Decode(chunk.Array!, chunk.Offset, chunk.Count);

    protected RasterImage GrabSource()
    {
        RasterImage image = null;
        var rasterType = Processor == ProcessorSource.ConvertDownsampledGraySource ? RasterType.Gray8 : RasterType.Bgr24;
        var frame = ((StreamDecoder)_decoder).GrabSource((width, height, _) =>
        {
            image = RasterImage.Create(width, height, rasterType);
            return image.ToDecodedFrame();
        });
        if (frame is not null)
            return image;
        image?.Dispose();
        return null;
    }

    public void Dispose() => _decoder?.Dispose();
}
