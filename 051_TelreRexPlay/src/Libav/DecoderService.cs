using System;
using TelreRex.Codec;
using TelreRex.Play.Video;

namespace TelreRex.Play.Libav;

/// <summary>
/// The pipeline's decoder: one codec decoder, made anew when the stream's codec changes, decodes
/// each message into a frame of the pool.
/// </summary>
public sealed class DecoderService : IDecoderService<Bgra>
{
    private IVideoDecoder _decoder;

    public bool Process(IVideoMessage frame, Bgra result)
    {
        var codecType = frame.ImageCodecType.ToCodecType();
        if (_decoder != null && _decoder.CodecType != codecType)
        {
            _decoder.Dispose();
            _decoder = null;
        }

        _decoder ??= new StreamDecoder2(codecType, frame.DecoderParameters);
        return _decoder.Decode(frame.Data) && _decoder.GetData(result);
    }

    public void Dispose()
    {
        _decoder?.Dispose();
        _decoder = null;
    }
}
