/*
 * Recording rate, from Disabled (0) up to AllFrames (4).
 */
namespace TelreRex.Settings
{
	public enum VideoRecordingMode
	{
		Disabled,
		OneFramePerMinute,
		TenFramesPerMinute,
		KeysFrames,
		AllFrames
	}
}
