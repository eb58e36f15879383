/*
 * Wraps caller text as an AV string command. The text is sent unchanged as the body, and null is
 * rejected in the constructor.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class ArecontVisionCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.AV;
		[NotNull]
		public string CommandText { get; }

		public ArecontVisionCommand([NotNull] string commandText)
		{
			CommandText = commandText ?? throw new ArgumentNullException(nameof(commandText));
		}

		protected override string GetText()
		{
			return CommandText;
		}
	}
}
