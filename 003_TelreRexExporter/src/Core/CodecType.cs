namespace TelreRex.Exporter.Core;

/// <summary>
/// The codec of a channel's video or audio as the export knows it (StreamHelper.ToCodecId gives
/// the FFmpeg codec). The CodecName_ members are those the archive connection's duration estimate
/// names. G.726 runs at 16, 24, 32 (G.721) and 40 (CodecName_ADPCM_G726_) kbit/s.
/// </summary>
public enum CodecType
{
    CodecIdNone = 0,
    CodecIdH264,
    CodecIdHevc,
    CodecIdMjpeg,
    CodecIdMpeg4,
    CodecIdPcmS16Be,
    CodecName_PCM_ALAW,
    CodecIdPcmMulaw,
    CodecIdAdpcmG726_16,
    CodecIdAdpcmG726_24,
    CodecName_ADPCM_G721,
    CodecName_ADPCM_G726_,
    CodecIdAdpcmG722,
    CodecName_G729,
    CodecName_GSM6_10_,
    CodecName_AAC_,
    CodecName_MP3,
    CodecName_QCELP,
    CodecName_ADPCM_IMA_WAV_,
    CodecName_ADPCM_MS,
}
