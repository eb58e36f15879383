/*
 * H.264 profiles, with Baseline at 0 as the default.
 */
namespace TelreRex.Settings.Onvif
{
	public enum H264Profile
	{
		Baseline,
		Main,
		Extended,
		High
	}
}
