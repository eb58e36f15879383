/*
 * Archive analytics playback modes; None is 0, Messages 1 and MessagesWithFrames 2.
 */
namespace TelreRex.Archive {
	public enum AnalyticsPlayMode {
		None = 0,
		Messages,
		MessagesWithFrames
	}
}
