/*
 * Ends a detector subscription with the same code, 200 plus the channel, so channel 7 sends "207";
 * only channels 0 to 31 are accepted.
 */
using System;

namespace TelreRex
{
	public class UnsubscribeDetectorCommand : UnsubscribeCommand
	{
		private const int DetectorBase = 200;
		public int ChannelID { get; }

		public UnsubscribeDetectorCommand(int channelID)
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
			return DetectorBase + ChannelID;
		}
	}
}
