using TelreRex.Codec.Interop;

namespace TelreRex.Codec;

/// <summary>
/// Plays the first video stream of a file: ProcessNextFrame decodes the next picture, which
/// StreamDecoderEx.GrabSource converts. Past the last frame ProcessNextFrame throws a
/// VideoPlayerException with EndFile until Seek moves back.
/// </summary>
public sealed class VideoFilePlayer : IDisposable
{
    private readonly FileDemuxer _demuxer;

    internal DecoderContextHandle VideoDecoder { get; }

    public VideoFilePlayer(string fileName)
    {
        _demuxer = new FileDemuxer(fileName);
        try
        {
            VideoDecoder = new DecoderContextHandle(_demuxer.CodecId, HWAccelType.None);
            if (VideoDecoder.CodecType == CodecType.None)
                throw new VideoPlayerException(VideoPlayerException.FileCodeError.FindDecoder);
            VideoDecoder.Initialize(_demuxer.CodecParameters);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public double GetFps() => _demuxer.Fps;

    public long GetFrameCount() => _demuxer.FrameCount;

    /// <summary>
    /// Times are in milliseconds: the presentation time and the duration of the frame decoded.
    /// Packets the decoder refuses are skipped; at the end the decoder gives out what it still
    /// holds.
    /// </summary>
    public void ProcessNextFrame(out long pts, out long duration)
    {
        while (true)
        {
            var error = _demuxer.ReadPacket(out var packet, out _, out _);
            if (error == VideoPlayerException.FileCodeError.EndFile)
            {
                VideoDecoder.PushPacket(IntPtr.Zero);
                if (VideoDecoder.PopPacket() == 0)
                    break;
            }

            if (error != VideoPlayerException.FileCodeError.NoErrors)
                throw new VideoPlayerException(error);

            if (VideoDecoder.PushPacket(packet) >= 0 && VideoDecoder.PopPacket() == 0)
                break;
        }

        _demuxer.GetFrameTime(NativeMethods.GetCurrentFrame(VideoDecoder.DangerousGetHandle()), out pts, out duration);
    }

    public bool Seek(double seconds)
    {
        var result = _demuxer.Seek(seconds);
        NativeMethods.FlushDecoder(VideoDecoder.DangerousGetHandle());
        return result;
    }

    public void Dispose()
    {
        VideoDecoder?.Dispose();
        _demuxer.Dispose();
    }
}
