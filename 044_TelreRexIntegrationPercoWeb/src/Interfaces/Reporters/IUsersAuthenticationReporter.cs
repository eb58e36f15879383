/*
 * Receives login failures: a wrong password for a given login, or a missing authorization.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces.Reporters;

public interface IUsersAuthenticationReporter
{
    void InvalidPassword(string login);

    void Unauthorized();
}
