using System.Diagnostics.CodeAnalysis;
using TelreRex.Client.Models;

namespace TelreRex.Client;

/// <summary>
/// The sign-in that the command line carries: a local user and password, or an enterprise server
/// with them, and whether this start follows a relogin.
/// </summary>
public interface ICommandLineArguments
{
    bool AfterRelogin { get; }

    string? Login { get; }

    string? Password { get; }

    string? EnterpriseServerAddress { get; }

    bool TryGetCredentials([NotNullWhen(true)] out Credential? credential);

    bool TryGetEnterpriseConnectionInfo([NotNullWhen(true)] out EnterpriseConnectionInfo? enterpriseConnectionInfo);
}
