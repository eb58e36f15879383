/*
 * HALT command with an optional force flag.
 */
namespace TelreRex
{
	public sealed class RebootCommand : StringCommand
	{
		public bool ForceReboot { get; }

		internal override StringCommands Command { get; } = StringCommands.HALT;

		public RebootCommand(bool forceReboot)
		{
			ForceReboot = forceReboot;
		}

		protected override string GetText()
		{
			// An unforced reboot sends an empty body containing only the command byte, and a
			// forced one sends "1".
			if (!ForceReboot)
			{
				return string.Empty;
			}
			return "1";
		}
	}
}
