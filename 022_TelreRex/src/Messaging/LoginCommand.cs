/*
 * Login request that sends a user name and a plain password as text. Both are required, and the
 * pair is rendered as "user"="password", the same shape the digest login uses.
 */
using System;

using JetBrains.Annotations;

namespace TelreRex.Messaging;

internal sealed class LoginCommand : StringCommand
{
	internal override StringCommands Command { get; } = StringCommands.LOGIN;

	public string Login { get; }

	public string Password { get; }

	public LoginCommand([NotNull] string login, [NotNull] string password)
	{
		Login = login ?? throw new ArgumentNullException(nameof(login));
		Password = password ?? throw new ArgumentNullException(nameof(password));
	}
		
	protected override string GetText(int protocolVersion)
	{
		return $"\"{Login}\"=\"{Password}\"";
	}
}
