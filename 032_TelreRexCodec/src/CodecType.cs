namespace TelreRex.Codec;

/// <summary>
/// The codec of a stream. The native library maps each value to an FFmpeg codec (native/decoder.c),
/// so existing numbers must not change; the second names are those other parts use for the same
/// codec. DepthH1265 has no native decoder: the depth decoders read it.
/// </summary>
public enum CodecType
{
    None = 0,
    H264 = 1,
    H265 = 2,
    MJPEG = 3,
    MPEG4 = 4,
    VP8 = 5,
    VP9 = 6,
    DepthH1265 = 7,
    /// <summary>16-bit big-endian samples.</summary>
    PCM = 8,
    Alaw = 9,
    Mulaw = 10,
    /// <summary>G.726 at 2, 3, 4 and 5 bits per sample (16, 24, 32 and 40 kbit/s).</summary>
    G726_2 = 11,
    G726_3 = 12,
    G726_4 = 13,
    G726_5 = 14,
    AAC = 15,
    G711Modified = 16,

    Unknown = None,
    Empty = None,
    Hevc = H265,
    Mjpeg = MJPEG,
    Jpeg = MJPEG,
    Mpeg4 = MPEG4,
    G711 = Mulaw,
    AV_CODEC_ID_H264 = H264,
    AV_CODEC_ID_H265 = H265,
    AV_CODEC_ID_MJPEG = MJPEG
}
