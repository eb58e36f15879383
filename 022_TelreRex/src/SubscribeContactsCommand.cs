/*
 * Subscribes to one device's contacts with code 400 plus the device, so device 4 sends "404".
 */
using System;

namespace TelreRex
{
	public class SubscribeContactsCommand : SubscribeCommand
	{
		private const int ContactsSubscribeBase = 400;
		public int DeviceID { get; }

		public SubscribeContactsCommand(int deviceID)
		{
			// Only devices 0 to 31 are accepted, which keeps the codes between 400 and 431.
			if (deviceID < 0 || deviceID >= 0x20)
			{
				throw new ArgumentOutOfRangeException(nameof(deviceID), deviceID,
					"Device ID must be positive and less than 32!");
			}
			DeviceID = deviceID;
		}

		protected override int GetSubscribeCode()
		{
			int subscribeCode = ContactsSubscribeBase + DeviceID;
			return subscribeCode;
		}
	}
}
