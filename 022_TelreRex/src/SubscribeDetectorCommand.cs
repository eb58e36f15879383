/*
 * Subscribes to one channel's detector with code 200 plus the channel, so channel 7 sends "207".
 */
using System;

namespace TelreRex
{
	public class SubscribeDetectorCommand : SubscribeCommand
	{
		private const int DetectorBase = 200;
		public int ChannelID { get; }

		public SubscribeDetectorCommand(int channelID)
		{
			// Only channels 0 to 31 are accepted, which keeps the codes between 200 and 231.
			if (channelID < 0 || channelID >= 0x20)
			{
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID,
					"Channel ID must be positive and less than 32!");
			}
			ChannelID = channelID;
		}

		protected override int GetSubscribeCode()
		{
			return DetectorBase + ChannelID;
		}
	}
}
