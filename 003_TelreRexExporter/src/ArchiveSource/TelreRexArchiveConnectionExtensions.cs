using AudioCodecType = TelreRex.AudioCodecType;
using ImageCodecType = TelreRex.ImageCodecType;
using TelreRex.Exporter.Core;

namespace TelreRex.Exporter.ArchiveSource;

internal static class TelreRexArchiveConnectionExtensions
{
	/// <summary>
	/// Maps an archive audio codec to the internal codec type; any value not listed throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static CodecType Convert(this AudioCodecType codec)
	{
		CodecType result = default;

		switch (codec)
		{
			case AudioCodecType.PCM:
				result = CodecType.CodecIdPcmS16Be;
				break;
			case AudioCodecType.G711ULaw:
				result = CodecType.CodecIdPcmMulaw;
				break;
			case AudioCodecType.G711ALaw:
				result = CodecType.CodecName_PCM_ALAW;
				break;
			case AudioCodecType.G726_16kbps:
				result = CodecType.CodecIdAdpcmG726_16;
				break;
			case AudioCodecType.G726_24kbps:
				result = CodecType.CodecIdAdpcmG726_24;
				break;
			case AudioCodecType.G726_32kbps:
				result = CodecType.CodecName_ADPCM_G721;
				break;
			case AudioCodecType.G726_40kbps:
				result = CodecType.CodecName_ADPCM_G726_;
				break;
			case AudioCodecType.G722:
				result = CodecType.CodecIdAdpcmG722;
				break;
			case AudioCodecType.G729:
				result = CodecType.CodecName_G729;
				break;
			case AudioCodecType.GSM:
				result = CodecType.CodecName_GSM6_10_;
				break;
			case AudioCodecType.AAC:
				result = CodecType.CodecName_AAC_;
				break;
			case AudioCodecType.MPA:
				result = CodecType.CodecName_MP3;
				break;
			// Generic and Hikvision are the cameras' own formats, which FFmpeg does not decode.
			case AudioCodecType.Generic:
			case AudioCodecType.Hikvision:
				result = CodecType.CodecIdNone;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(codec), codec, null);
		}

		return result;
	}
	
	/// <summary>
	/// Maps an archive image codec to the internal codec type; unlike the audio overload it never
	/// throws, and unknown values fall back to the same result as H264.
	/// </summary>
	public static CodecType Convert(this ImageCodecType codecType)
	{
		CodecType result = default;

		switch (codecType)
		{
			case ImageCodecType.Mjpeg:
				result = CodecType.CodecIdMjpeg;
				break;
			case ImageCodecType.Mpeg4:
				result = CodecType.CodecIdMpeg4;
				break;
			case ImageCodecType.H265:
				result = CodecType.CodecIdHevc;
				break;
			case ImageCodecType.H264:
				result = CodecType.CodecIdH264;
				break;
			default:
				result = CodecType.CodecIdH264;
				break;
		}

		return result;
	}
}
