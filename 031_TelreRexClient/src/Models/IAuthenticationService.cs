using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The signed-in user of the client (AuthenticationService): local profile or enterprise server.
/// </summary>
public interface IAuthenticationService : ICurrentUser
{
    event EventHandler? LoggedIn;

    bool IsLoggedIn { get; }

    /// <summary>
    /// Null for a local profile.
    /// </summary>
    Uri? EnterpriseServerAddress { get; }

    /// <summary>
    /// Forgets the saved login and password.
    /// </summary>
    void ForgetAuthData();

    void LoginLocalProfile(string login, string? password, bool rememberAuthData);

    void LoginManualEnterprise(string login, string? password, Uri serverAddress, bool rememberAuthData);
}
