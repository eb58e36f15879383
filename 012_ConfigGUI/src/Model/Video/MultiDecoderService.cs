/*
 * Decodes video messages into a Bgra result with one decoder, which is recreated whenever the
 * message's codec changes. Depth messages get a StreamDepthDecoder3 that also passes each decoded
 * image to the constructor callback. All other codecs get a StreamDecoder2. Process and Dispose
 * share one lock, so a decode never overlaps disposal, and after disposal Process returns false.
 */
using System;
using JetBrains.Annotations;
using TelreRex.Codec;
using TelreRex.Codec.Utils;
using TelreRex.Play.Libav;
using TelreRex.Play.Video;
using OpenCvSharp;

namespace ConfigGUI.Model.Video;

[UsedImplicitly]
class MultiDecoderService(Action<Mat> onDecodeCallBack) : IDecoderService<Bgra>, IDisposable
{
    private volatile bool _isDisposed = false;
    private IVideoDecoder? _streamDecoder;
    private readonly object _sync = new();

    private void InitializeDecoder(CodecType codec, IntPtr parameters)
    {
        // Switching codec, for example from H264 to DepthH1265, disposes the old decoder. The
        // decoder parameters are used only when a decoder is created, so later messages with the
        // same codec do not change them.
        if (_streamDecoder is not null && _streamDecoder.CodecType != codec)
        {
            _streamDecoder.Dispose();
            _streamDecoder = null;
        }

        _streamDecoder ??= CreateDecoder(codec, parameters);
    }

    public bool Process(IVideoMessage frame, Bgra result)
    {
        lock (_sync)
        {
            if (_isDisposed) return false;
            CodecType codec = frame.ImageCodecType.ToCodecType();
            InitializeDecoder(codec, frame.DecoderParameters);
            // When decoding fails, GetData is not called and false is returned.
            bool decodePacket = _streamDecoder.Decode(frame.Data);
            if (!decodePacket) return false;

            bool getData = _streamDecoder.GetData(result);
            if (!getData) return false;

            return true;
        }
    }

    public void Dispose()
    {
        lock (_sync)
        {
            _isDisposed = true;
            if (_streamDecoder is not null)
            {
                _streamDecoder.Dispose();
                _streamDecoder = null;
            }
        }
    }

    private IVideoDecoder CreateDecoder(CodecType codecType, IntPtr parameters)
    {
        switch (codecType)
        {
            case CodecType.DepthH1265:
                return new StreamDepthDecoder3(CodecType.DepthH1265, onDecodeCallBack);
            default:
                return new StreamDecoder2(codecType, parameters);
        }
    }
}
