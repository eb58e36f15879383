/*
 * Log record of a camera's input and output states and their change masks, each held as a
 * BitArray. The factory sets the channel through the camera base factory and then stores the four
 * arrays as passed, without comparing their lengths.
 */
using System.Collections;

namespace TelreRex.Messaging
{
	public class IPCameraGPIOLogMessage : CameraLogMessage
	{
		public BitArray InputsState { get; private set; }
		public BitArray InputsChangeMask { get; private set; }
		public BitArray OutputsState { get; private set; }
		public BitArray OutputsChangeMask { get; private set; }

		internal static IPCameraGPIOLogMessage Create(LogEntry logEntry, int channelID, BitArray inputState, BitArray inputStateMask, BitArray outputsState, BitArray outputsChangeMask)
		{
			var result = Create<IPCameraGPIOLogMessage>(logEntry, channelID);
			result.InputsState = inputState;
			result.InputsChangeMask = inputStateMask;
			result.OutputsState = outputsState;
			result.OutputsChangeMask = outputsChangeMask;

			return result;
		}
	}
}
