/*
 * Video subscription variant that adds 0x40 to the channel, or 0x400 with substream, and ignores
 * the motion graph flag.
 */
namespace TelreRex
{
	public class SubscribeLowLatencyMainstreamVideoCommand : SubscribeVideoCommand
	{
		private const int ManyDeltaMainStream = 0x40;
		private const int ManyDeltaSubStream = 0x400;

		public SubscribeLowLatencyMainstreamVideoCommand(int channelID) : base(channelID)
		{ }

		protected override int GetSubscribeCode()
		{
			// Channel 5 gives 69, or 1029 with substream.
			int subscribeID = ChannelID;
			if (EnableSubstream)
			{
				subscribeID |= ManyDeltaSubStream;
			}
			else
			{
				subscribeID |= ManyDeltaMainStream;
			}
			return subscribeID;
		}
	}
}
