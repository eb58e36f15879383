/*
 * One macro step: a command code and its argument text, which may be null.
 */
using JetBrains.Annotations;

namespace TelreRex
{
	internal struct TelreRexMacrosCommand
	{
		public readonly StringCommands Command;
		public readonly string Args;

		public TelreRexMacrosCommand(StringCommands command, [CanBeNull] string args)
		{
			Command = command;
			Args = args;
		}
	}
}
