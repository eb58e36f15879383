/*
 * Abstract frame event for detected motion, carrying its intensity as a float.
 */
namespace TelreRex.Analytics.Core
{
	public abstract class MotionDetectedBaseEvent : FrameEvent
	{
		public float Intensity { get; set; }
	}
}
