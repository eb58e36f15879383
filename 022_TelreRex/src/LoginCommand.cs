/*
 * LOGIN command that carries the credentials in a single text field.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex
{
	public sealed class LoginCommand : StringCommand
	{
		internal override StringCommands Command { get; } = StringCommands.LOGIN;
		public string Login { get; }
		public string Password { get; }

		public LoginCommand([NotNull] string login, [NotNull] string password)
		{
			Login = login ?? throw new ArgumentNullException(nameof(login));
			Password = password ?? throw new ArgumentNullException(nameof(password));
		}

		protected override string GetText()
		{
			// Both values are quoted and joined by =, so login a and password b give "a"="b".
			return $"\"{Login}\"=\"{Password}\"";
		}
	}
}
