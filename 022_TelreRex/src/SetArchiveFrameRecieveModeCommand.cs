/*
 * Binary ZOOMCAM command that sends one signed channel byte.
 */
using TelreRex.Utils;

namespace TelreRex
{
	public sealed class SetArchiveFrameRecieveModeCommand : BinaryCommand
	{
		public sbyte ChannelID { get; }
		internal override BinaryCommands Command { get; } = BinaryCommands.ZOOMCAM;

		public SetArchiveFrameRecieveModeCommand(int channelID)
		{
			ChannelID = (sbyte)channelID;
		}

		protected override byte[] GetData()
		{
			// The value is reinterpreted as unsigned, so -1 is sent as 0xFF.
			return new[] { unchecked((byte)ChannelID) };
		}
	}
}
