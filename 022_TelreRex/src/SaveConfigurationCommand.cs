/*
 * Saves a configuration under an identifier from the caller, sent unchanged as the body. It
 * matches ReadConfigurationCommand except for the command code.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class SaveConfigurationCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.SAVECONFIGURATION;
		[NotNull]
		public string Identifier { get; }

		public SaveConfigurationCommand([NotNull] string identifier)
		{
			Identifier = identifier ?? throw new ArgumentNullException(nameof(identifier));
		}

		protected override string GetText()
		{
			return Identifier;
		}
	}
}
