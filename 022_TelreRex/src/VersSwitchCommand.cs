/*
 * VERS_SWITCH body of address and mask as decimals separated by a space, so 3 and 15 give "3 15".
 */
namespace TelreRex
{
	public class VersSwitchCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.VERS_SWITCH;
		public int Address { get; }
		public int Mask { get; }

		public VersSwitchCommand(int address, int mask)
		{
			Address = address;
			Mask = mask;
		}

		protected override string GetText()
		{
			return $"{Address} {Mask}";
		}
	}
}
