using System.Runtime.InteropServices;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec;

/// <summary>
/// Reads the packets of a file's first video stream without decoding them; past the last packet
/// NextFrame throws a VideoPlayerException with EndFile until Seek moves back.
/// </summary>
public sealed class MediaExtractor : IDisposable
{
    private readonly FileDemuxer _demuxer;
    private readonly CodecType _codec;

    public MediaExtractor(string fileName)
    {
        _demuxer = new FileDemuxer(fileName);
        _codec = NativeMethods.FindDecoderType(_demuxer.CodecId);
    }

    public double GetFps() => _demuxer.Fps;

    public FileMediaPacket NextFrame()
    {
        var error = _demuxer.ReadPacket(out var packetPointer, out var pts, out _);
        if (error != VideoPlayerException.FileCodeError.NoErrors)
            throw new VideoPlayerException(error);

        var packet = Marshal.PtrToStructure<AVPacket>(packetPointer);
        var data = new byte[packet.size];
        Marshal.Copy(packet.data, data, 0, data.Length);
        return new FileMediaPacket
        {
            Pts = pts,
            Data = data,
            Codec = _codec,
            DecoderParameters = _demuxer.CodecParameters
        };
    }

    public bool Seek(double seconds) => _demuxer.Seek(seconds);

    public void Dispose() => _demuxer.Dispose();
}
