/*
 * Replays one stored macro step: both the command code and the text come from a
 * TelreRexMacrosCommand, and a step whose Args is null is rejected.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	internal class ExecuteMacrosCommand : StringCommand
	{
		internal override StringCommands Command { get; }

		[NotNull]
		public string Arguments { get; }

		public ExecuteMacrosCommand(TelreRexMacrosCommand command)
		{
			if (command.Args == null)
			{
				throw new ArgumentNullException(nameof(command));
			}

			Command = command.Command;
			Arguments = command.Args;
		}

		protected override string GetText()
		{
			return Arguments;
		}
	}
}
