/*
 * Holds a bearer token string, unchanged, for later use in a header.
 */
namespace TelreRex.Analytics.SDK;

public class Bearer
{
    public string Token { get; }

    public Bearer(string token)
    {
        Token = token;
    }
}
