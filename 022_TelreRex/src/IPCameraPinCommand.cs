/*
 * Builds IPPTZ text from the channel, 17 and a signed pin value, so pin 0 off on channel 5 gives
 * "5 17 -1".
 */
namespace TelreRex
{
	public class IPCameraPinCommand : IPPTZCommand
	{
		public IPCameraPinCommand(int channelID, int pinID, bool newState)
			: base(string.Format("{0} 17 {1}", channelID, GetPinState(pinID, newState)))
		{
		}

		private static int GetPinState(int pinID, bool newState)
		{
			// Adding one means pin 0 can still carry a sign.
			int inverted = pinID + 1;
			if (!newState)
			{
				return -inverted;
			}

			return inverted;
		}
	}
}
