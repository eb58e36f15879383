/*
 * Asks to read the configuration named by caller text, sent unchanged. SaveConfigurationCommand
 * builds the same body with a different command code.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class ReadConfigurationCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.READCONFIGURATION;
		[NotNull]
		public string Identifier { get; }

		public ReadConfigurationCommand([NotNull] string identifier)
		{
			Identifier = identifier ?? throw new ArgumentNullException(nameof(identifier));
		}

		protected override string GetText()
		{
			return Identifier;
		}
	}
}
