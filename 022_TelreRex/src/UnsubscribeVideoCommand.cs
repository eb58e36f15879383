/*
 * Builds the video unsubscribe code the same way SubscribeVideoCommand builds its subscription
 * code, from the channel ID and two optional flags that can be set after construction.
 */
using System;

namespace TelreRex
{
	public class UnsubscribeVideoCommand : UnsubscribeCommand
	{
		private const int FullFrameBitForOldVersions = 0x10;
		private const int SecondStreamBit = 0x20;

		public int ChannelID { get; }
		internal bool EnableMotionGraph { get; set; }
		public bool EnableSubstream { get; set; }

		public UnsubscribeVideoCommand(int channelID)
		{
			if (channelID < 0 || channelID >= 0x20)
			{
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID,
					"Channel ID must be positive and less than 32!");
			}
			ChannelID = channelID;
		}

		protected override int GetUnsubscribeCode()
		{
			int unsubscribeID = ChannelID;
			// Channel 1 with motion graph gives 17, and 49 with substream as well.
			if (EnableMotionGraph)
			{
				unsubscribeID |= FullFrameBitForOldVersions;
			}
			if (EnableSubstream)
			{
				unsubscribeID |= SecondStreamBit;
			}
			return unsubscribeID;
		}
	}
}
