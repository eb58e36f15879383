/*
 * Sends a setting name as the whole text body and rejects null names; GetTimeCommand reuses it
 * with "time".
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public class GetCommand : StringCommand
	{
		internal override StringCommands Command { get; }
		public string SettingName { get; }

		public GetCommand([NotNull] string settingName)
		{
			SettingName = settingName ?? throw new ArgumentNullException(nameof(settingName));
		}
		protected override string GetText()
		{
			return SettingName;
		}
	}
}
