/*
 * Wraps a stored macro command so it can be sent as a string packet. The command code and argument
 * text are copied as they are, and missing arguments raise ArgumentNullException.
 */
using System;

using JetBrains.Annotations;

namespace TelreRex.Messaging
{
	internal class ExecuteMacrosCommand : StringCommand
	{
		internal override StringCommands Command { get; }

		[NotNull]
		public string Arguments
		{
			get;
		}

		public ExecuteMacrosCommand(AutomationMacrosCommand command)
		{
			if (command.Args == null)
			{
				throw new ArgumentNullException(nameof(command));
			}

			Command = command.Command;
			Arguments = command.Args;
		}

		protected override string GetText(int protocolVersion)
		{
			return Arguments;
		}
	}
}
