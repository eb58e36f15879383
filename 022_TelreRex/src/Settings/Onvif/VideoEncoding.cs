/*
 * Video encodings: JPEG (0), MPEG4 (1) and H264 (2).
 */
namespace TelreRex.Settings.Onvif
{
	public enum VideoEncoding
	{
		JPEG,
		MPEG4,
		H264
	}
}
