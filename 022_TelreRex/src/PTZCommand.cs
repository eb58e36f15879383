/*
 * Wraps caller text as a PTZ string command. The text is sent unchanged as the body, and null is
 * rejected.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class PTZCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.PTZ;
		[NotNull]
		public string CommandText { get; }

		public PTZCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		protected override string GetText()
		{
			return CommandText;
		}
	}
}
