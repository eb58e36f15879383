/*
 * Receives a wrong password for a login, and plain unauthorized access.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces.Reporters;

public interface IUsersAuthenticationReporter
{
    void InvalidPassword(string login);

    void Unauthorized();
}
