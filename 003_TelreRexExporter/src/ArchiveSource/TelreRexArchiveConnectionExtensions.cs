using AudioCodecType = TelreRex.Enterprise.Domain.Shared.Enums.AudioCodecType;
using ImageCodecType = TelreRex.Enterprise.Domain.Shared.Enums.ImageCodecType;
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
			case AudioCodecType.Nopcma:
				result = CodecType.CodecIdPcmS16Le;
				break;
			case AudioCodecType.Nop726:
				result = CodecType.CodecIdAdpcmG726;
				 break;
			case AudioCodecType.Notdm:
				result = CodecType.CodecIdAdpcmG722;
				break;    
			case AudioCodecType.Mppcm16_537:
				result = CodecType.CodecIdVnd5187PcmMc16; 
				break;
			case AudioCodecType.Mppcm16_737:
				result = CodecType.CodecIdVnd7106PcmMc16; 
				break;
			case AudioCodecType.Mppcm8_735:
				result = CodecType.CodecIdVnd7105PcmLeaf8; 
				break;
			case AudioCodecType.Mppcm8_737:
				result = CodecType.CodecIdVnd7106PcmLeaf8;
				break;
			case AudioCodecType.Nopcm:
				result = CodecType.CodecIdPcmAlaw;
				break;
			case AudioCodecType.Bppcm:
				result = CodecType.CodecIdVndBt1120;
				break;
			case AudioCodecType.Mppcm8_537:
				result = CodecType.CodecIdVnd5187PcmLeaf8;
				break;
			case AudioCodecType.Mopcma:
				result = CodecType.CodecIdVndIrisDnxhd; 
				break;
			// None does not mean no audio: it maps to the same codec as Nop726.
			case AudioCodecType.None:
				result = CodecType.CodecIdAdpcmG726;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(codec), codec, null);
		}

		return result;
	}
	
	/// <summary>
	/// Maps an archive image codec to the internal codec type; unlike the audio overload it never
	/// throws, and unknown values fall back to the same result as Monochrome16.
	/// </summary>
	public static CodecType Convert(this ImageCodecType codecType)
	{
		CodecType result = default;

		switch (codecType)
		{
			// Bmp, Tiff and Jpg all map to the same codec type.
			case ImageCodecType.Bmp:
				result = CodecType.CodecIdRawvideo;
				break;
			case ImageCodecType.Tiff:
				result = CodecType.CodecIdRawvideo;
				break;
			case ImageCodecType.Jpg:
				result = CodecType.CodecIdRawvideo;
				break;
			case ImageCodecType.Tga:
				result = CodecType.CodecIdR210;
				break;
			case ImageCodecType.Monochrome16:
				result = CodecType.CodecIdH261;
				break;
			case ImageCodecType.Monochrome18:
				result = CodecType.CodecIdH263;
				break;
			default:
				result = CodecType.CodecIdH261;
				break;
		}

		return result;
	}
}
