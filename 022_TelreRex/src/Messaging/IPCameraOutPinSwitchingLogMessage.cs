/*
 * Log record of one camera output pin switching: it stores the pin index and its new state after
 * the camera base sets the channel.
 */
namespace TelreRex.Messaging
{
	public class IPCameraOutPinSwitchingLogMessage : CameraLogMessage
	{
		public int PinIndex { get; private set; }
		public bool State { get; private set; }

		internal static IPCameraOutPinSwitchingLogMessage Create(LogEntry logEntry, int channelID, int pinIndex, bool state)
		{
			var result = Create<IPCameraOutPinSwitchingLogMessage>(logEntry, channelID);
			result.PinIndex = pinIndex;
			result.State = state;

			return result;
		}
	}
}
