using FFmpeg.AutoGen;
using TelreRex.Exporter.Core;
using TelreRex.Play;

namespace TelreRex.Exporter.Codec.Common;

/// <summary>
/// One compressed unit (video frame, audio block or subtitle) on its way through the pipeline. The
/// payload and the times live in an AVPacket; times are in ticks (100 ns) of the export timeline.
/// A silence packet has no payload and stands for SilenceDuration of quiet; a flush packet marks
/// the end of a source's stream.
/// Files in namespaces under TelreRex import this one inside their namespace: 022's
/// TelreRex.MediaPacket, in an enclosing namespace, would otherwise be found first.
/// </summary>
public sealed unsafe class MediaPacket : IDisposable
{
    public static readonly AVRational TicksTimeBase = new() { num = 1, den = (int)TimeSpan.TicksPerSecond };

    private AVPacket* _packet;

    private MediaPacket(AVPacket* packet)
    {
        _packet = packet;
    }

    public AVPacket* Packet => _packet;

    public AVMediaType MediaType { get; set; } = AVMediaType.AVMEDIA_TYPE_UNKNOWN;

    public int StreamIndex
    {
        get => _packet->stream_index;
        set => _packet->stream_index = value;
    }

    public long Timestamp
    {
        get => _packet->pts;
        set => _packet->pts = value;
    }

    public long DecompressionTimestamp
    {
        get => _packet->dts;
        set => _packet->dts = value;
    }

    public long Duration
    {
        get => _packet->duration;
        set => _packet->duration = value;
    }

    public bool IsKeyPacket
    {
        get => (_packet->flags & ffmpeg.AV_PKT_FLAG_KEY) != 0;
        set => _packet->flags = value ? _packet->flags | ffmpeg.AV_PKT_FLAG_KEY : _packet->flags & ~ffmpeg.AV_PKT_FLAG_KEY;
    }

    public bool IsFlush { get; private init; }

    public bool IsSilence { get; set; }

    public TimeSpan SilenceDuration { get; set; }

    public CodecType VideoCodecType { get; set; }

    public CodecType AudioCodecType { get; set; }

    public int SampleRate { get; set; }

    public static MediaPacket AllocateEmpty() => new(ffmpeg.av_packet_alloc());

    public static MediaPacket CreateFlushPacket() => new(ffmpeg.av_packet_alloc()) { IsFlush = true };

    /// <summary>
    /// A packet holding a copy of the frame data, stamped at <paramref name="time"/>; null when
    /// FFmpeg cannot allocate it.
    /// </summary>
    public static MediaPacket? Create(IFrameData source, TimeSpan time)
    {
        var packet = Allocate(source.Size, time);
        if (packet != null)
        {
            using var stream = new UnmanagedMemoryStream(packet._packet->data, 0, source.Size, FileAccess.Write);
            source.WriteTo(stream);
        }

        return packet;
    }

    public static MediaPacket? Create(byte[] data, TimeSpan time)
    {
        var packet = Allocate(data.Length, time);
        if (packet != null)
        {
            data.CopyTo(new Span<byte>(packet._packet->data, data.Length));
        }

        return packet;
    }

    private static MediaPacket? Allocate(int size, TimeSpan time)
    {
        var packet = ffmpeg.av_packet_alloc();
        if (packet == null || ffmpeg.av_new_packet(packet, size) < 0)
        {
            ffmpeg.av_packet_free(&packet);
            return null;
        }

        packet->pts = packet->dts = time.Ticks;
        return new MediaPacket(packet);
    }

    public void Dispose()
    {
        var packet = _packet;
        _packet = null;
        ffmpeg.av_packet_free(&packet);
    }
}
