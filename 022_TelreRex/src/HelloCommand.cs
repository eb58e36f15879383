/*
 * HELLO command whose text body is always "servers".
 */
namespace TelreRex
{
	public sealed class HelloCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.HELLO;

		protected override string GetText()
		{
			return "servers";
		}
	}
}
