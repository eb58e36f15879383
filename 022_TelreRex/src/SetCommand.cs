/*
 * Sets a setting by sending name=value as the body, with both parts required to be non-null;
 * SetTimegapCommand is one preset use.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class SetCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.SET;
		[NotNull]
		public string SettingName { get; }
		[NotNull]
		public string SettingValue { get; }

		public SetCommand([NotNull] string settingName, [NotNull] string settingValue)
		{
			SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
			SettingValue = settingValue ?? throw new ArgumentNullException(nameof(settingValue));
		}

		protected override string GetText()
		{
			// There are no spaces around =, so name a and value 5 give a=5.
			return $"{SettingName}={SettingValue}";
		}
	}
}
