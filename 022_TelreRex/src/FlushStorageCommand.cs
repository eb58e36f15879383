/*
 * Sends FLUSH_STORAGE with empty text, so its body is only the command byte.
 */
namespace TelreRex
{
	public class FlushStorageCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.FLUSH_STORAGE;

		protected override string GetText()
		{
			return string.Empty;
		}
	}
}
