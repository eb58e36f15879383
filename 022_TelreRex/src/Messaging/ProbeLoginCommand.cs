/*
 * Login request that carries only the quoted user name under the same LOGIN code as the password
 * login, so admin is sent as "admin".
 */
using System;

using JetBrains.Annotations;

namespace TelreRex.Messaging;

internal sealed class ProbeLoginCommand : StringCommand
{
	internal override StringCommands Command { get; } = StringCommands.LOGIN;

	public string Login { get; }

	public ProbeLoginCommand([NotNull] string login)
	{
		Login = login ?? throw new ArgumentNullException(nameof(login));
	}

	protected override string GetText(int protocolVersion)
	{
		return "\"" + Login + "\"";
	}
}
