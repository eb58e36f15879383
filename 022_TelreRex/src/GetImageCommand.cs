/*
 * Requests an image from one channel, sent as a decimal code.
 */
namespace TelreRex
{
	public class GetImageCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.GETIMAGE;
		public int ChannelID { get; }
		public bool ReceiveSubstream { get; }

		public GetImageCommand(int channelID, bool receiveSubstream)
		{
			ChannelID = channelID;
			ReceiveSubstream = receiveSubstream;
		}

		protected override string GetText()
		{
			int commandID = ChannelID;
			// The substream flag sets bit 0x20, so channel 3 with substream is sent as "35".
			if (ReceiveSubstream)
			{
				commandID |= 0x20;
			}
			return commandID.ToString();
		}
	}
}
