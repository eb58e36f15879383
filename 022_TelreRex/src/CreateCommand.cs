/*
 * Fixes the CREATE command code, so subclasses supply only GetText.
 */
namespace TelreRex
{
	public abstract class CreateCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.CREATE;
	}
}
