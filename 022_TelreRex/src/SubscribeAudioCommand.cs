/*
 * Subscribes to one channel's audio with code 300 plus the channel, so channel 4 sends "304".
 */
using System;

namespace TelreRex
{
	public class SubscribeAudioCommand : SubscribeCommand
	{
		private const int AudioSubscribeBase = 300;
		public int ChannelID { get; }

		public SubscribeAudioCommand(int channelID)
		{
			// Only channels 0 to 31 are accepted, which keeps the codes between 300 and 331.
			if (channelID < 0 || channelID >= 0x20)
			{
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID,
					"Channel ID must be positive and less than 32!");
			}
			ChannelID = channelID;
		}

		protected override int GetSubscribeCode()
		{
			int subscribeCode = AudioSubscribeBase + ChannelID;
			return subscribeCode;
		}
	}
}
