/*
 * Issues a token string for a login and returns its UTC expiry through the out parameter.
 */
namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IJwtProvider
{
    string CreateToken(string login, out DateTime expiresDateTimeUtc);
}
