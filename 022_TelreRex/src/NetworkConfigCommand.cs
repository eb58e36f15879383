/*
 * Builds a NETIPCFG body from five quoted strings: login, password, INN, IP and mask, in that
 * order. The constructor requires all five to be non-null, and the quote check runs on every
 * serialization, not at construction, so Serialize can throw InvalidOperationException.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public sealed class NetworkConfigCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.NETIPCFG;
		public string Login { get; }
		public string Password { get; }
		public string INN { get; }
		public string IP { get; }
		public string Mask { get; }

		public NetworkConfigCommand(
			[NotNull] string login,
			[NotNull] string password,
			[NotNull] string inn,
			[NotNull] string ip,
			[NotNull] string mask)
		{
			Login = login ?? throw new ArgumentNullException(nameof(login));
			Password = password ?? throw new ArgumentNullException(nameof(password));
			INN = inn ?? throw new ArgumentNullException(nameof(inn));
			IP = ip ?? throw new ArgumentNullException(nameof(ip));
			Mask = mask ?? throw new ArgumentNullException(nameof(mask));
		}

		protected override string GetText()
		{
			// Values are inserted without escaping, so a double quote inside any of them is
			// rejected to keep the field boundaries intact.
			if ((Login + Password + INN + IP + Mask).IndexOf('"') >= 0)
				throw new InvalidOperationException("Field values must not contain a double quote.");
			// Single spaces separate the fields, so the values a to e give "a" "b" "c" "d" "e".
			return $"\"{Login}\" \"{Password}\" \"{INN}\" \"{IP}\" \"{Mask}\"";
		}
	}
}
