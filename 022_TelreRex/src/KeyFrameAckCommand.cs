/*
 * Acknowledges a key frame by sending its ID as decimal text, so 42 gives "42".
 */
namespace TelreRex
{
	public sealed class KeyFrameAckCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.KEYFRAME_ACK;
		public int KeyFrameID { get; }

		public KeyFrameAckCommand(int keyFrameID)
		{
			KeyFrameID = keyFrameID;
		}

		protected override string GetText()
		{
			return KeyFrameID.ToString();
		}
	}
}
