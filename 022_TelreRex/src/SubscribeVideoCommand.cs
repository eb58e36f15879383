/*
 * Subscribes to a channel's video. The code is the channel ID with optional flag bits, and the
 * flags can be set after construction but before serializing.
 */
using System;

namespace TelreRex
{
	public class SubscribeVideoCommand : SubscribeCommand
	{
		private const int FullFrameBitForOldVersions = 0x10;
		private const int SubstreamBit = 0x20;

		public int ChannelID { get; }
		internal bool EnableMotionGraph { get; set; }
		public bool EnableSubstream { get; set; }

		public SubscribeVideoCommand(int channelID)
		{
			// Channels 0 to 31 fit below the 0x20 substream bit.
			if (channelID < 0 || channelID >= 0x20)
			{
				throw new ArgumentOutOfRangeException(nameof(channelID), channelID,
					"Channel ID must be positive and less than 32!");
			}
			ChannelID = channelID;
		}

		protected override int GetSubscribeCode()
		{
			int subscribeID = ChannelID;
			// Channel 5 with motion graph gives 21, and 53 with substream as well.
			if (EnableMotionGraph)
			{
				subscribeID |= FullFrameBitForOldVersions;
			}
			if (EnableSubstream)
			{
				subscribeID |= SubstreamBit;
			}
			return subscribeID;
		}
	}
}
