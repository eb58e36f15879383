/*
 * Text body of an ADAM_SWITCH command, built from a device ID, a pin ID and an on/off state.
 */
namespace TelreRex
{
	public class AdamSwitchCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.ADAM_SWITCH;
		public int AdamID { get; }
		public int PinID { get; }
		public bool NewState { get; }

		public AdamSwitchCommand(int adamID, int pinID, bool newState)
		{
			AdamID = adamID;
			PinID = pinID;
			NewState = newState;
		}

		protected override string GetText()
		{
			// The state goes between the two IDs as 0 or 1, so 2, 7, true gives "2 1 7".
			if (!NewState)
			{
				return $"{AdamID} 0 {PinID}";
			}
			return $"{AdamID} 1 {PinID}";
		}
	}
}
