/*
 * Wraps caller text as an IPPTZ string command. The text is sent unchanged and null is rejected;
 * IPCameraPinCommand builds on this class.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class IPPTZCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.IPPTZ;
		[NotNull]
		public string CommandText { get; }

		public IPPTZCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		protected override string GetText()
		{
			return CommandText;
		}
	}
}
