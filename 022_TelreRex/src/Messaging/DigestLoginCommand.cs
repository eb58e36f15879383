/*
 * Login request that sends a user name with a password digest as text. Both values are required,
 * and a login of admin with digest abc is sent as "admin"="abc".
 */
using System;

using JetBrains.Annotations;

namespace TelreRex.Messaging;

internal sealed class DigestLoginCommand : StringCommand
{
	internal override StringCommands Command { get; } = StringCommands.LOGIN2;

	public string Login { get; }

	public string PasswordDigest { get; }

	public DigestLoginCommand([NotNull] string login, [NotNull] string passwordDigest)
	{
		Login = login ?? throw new ArgumentNullException(nameof(login));
		PasswordDigest = passwordDigest ?? throw new ArgumentNullException(nameof(passwordDigest));
	}

	protected override string GetText(int protocolVersion)
	{
		return $"\"{Login}\"=\"{PasswordDigest}\"";
	}
}
