/*
 * Fixes the DELETE command code, so subclasses supply only the text body.
 */
namespace TelreRex
{
	public abstract class DeleteCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.DELETE;
	}
}
