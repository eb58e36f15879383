/*
 * Issues a signed token for a login and gives back its UTC expiry.
 */
namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IJwtProvider
{
    string CreateToken(string login, out DateTime expiresDateTimeUtc);
}
