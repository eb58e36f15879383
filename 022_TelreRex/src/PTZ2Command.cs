/*
 * Wraps caller text as a PTZ2 string command. The text is sent unchanged as the body, and null is
 * rejected in the constructor.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class PTZ2Command : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.PTZ2;
		[NotNull]
		public string CommandText { get; }

		public PTZ2Command([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		protected override string GetText()
		{
			return CommandText;
		}
	}
}
