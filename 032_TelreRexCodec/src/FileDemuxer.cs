using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec;

/// <summary>
/// The native demuxer of one file, reading the packets of its first video stream.
/// </summary>
internal sealed class FileDemuxer : SafeHandleZeroOrMinusOneIsInvalid
{
    public FileDemuxer(string fileName) : base(true)
    {
        var error = NativeMethods.Demuxer_Open(fileName, out var demuxer);
        if (error != VideoPlayerException.FileCodeError.NoErrors)
            throw new VideoPlayerException(error, $"Cannot open '{fileName}': {error}.");
        SetHandle(demuxer);
    }

    public int CodecId => NativeMethods.Demuxer_GetCodecId(handle);

    /// <summary>
    /// The stream's AVCodecParameters, valid while the demuxer lives.
    /// </summary>
    public IntPtr CodecParameters => NativeMethods.Demuxer_GetCodecParameters(handle);

    public double Fps => NativeMethods.Demuxer_GetFps(handle);

    public long FrameCount => NativeMethods.Demuxer_GetFrameCount(handle);

    /// <summary>
    /// The next packet (an AVPacket the demuxer owns until the next read), or EndFile.
    /// </summary>
    public VideoPlayerException.FileCodeError ReadPacket(out IntPtr packet, out long pts, out long duration)
        => NativeMethods.Demuxer_ReadPacket(handle, out packet, out pts, out duration);

    /// <summary>
    /// The time of a frame decoded from this stream, in milliseconds.
    /// </summary>
    public void GetFrameTime(IntPtr frame, out long pts, out long duration)
        => NativeMethods.Demuxer_GetFrameTime(handle, frame, out pts, out duration);

    public bool Seek(double seconds) => NativeMethods.Demuxer_Seek(handle, seconds) >= 0;

    protected override bool ReleaseHandle()
    {
        NativeMethods.Demuxer_Close(handle);
        return true;
    }
}
