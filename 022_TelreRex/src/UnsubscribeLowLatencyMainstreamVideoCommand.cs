/*
 * Matches the low-latency subscription code: the channel with 0x40 added, or 0x400 with substream,
 * ignoring the motion graph flag.
 */
namespace TelreRex
{
	public class UnsubscribeLowLatencyMainstreamVideoCommand : UnsubscribeVideoCommand
	{
		private const int ManyDeltaMainStream = 0x40;
		private const int ManyDeltaSubStream = 0x400;

		public UnsubscribeLowLatencyMainstreamVideoCommand(int channelID) : base(channelID)
		{ }

		protected override int GetUnsubscribeCode()
		{
			// Channel 2 gives 66, or 1026 with substream.
			int unsubscribeID = ChannelID;
			if (EnableSubstream)
			{
				unsubscribeID |= ManyDeltaSubStream;
			}
			else
			{
				unsubscribeID |= ManyDeltaMainStream;
			}
			return unsubscribeID;
		}
	}
}
