/*
 * Removes a setting by sending its name as the whole body; null names are rejected in the
 * constructor.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class UnsetCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.UNSET;
		[NotNull]
		public string SettingName { get; }

		public UnsetCommand([NotNull] string settingName)
		{
			SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
		}

		protected override string GetText()
		{
			return SettingName;
		}
	}
}
