/*
 * Turns a Bearer into an Authorization header value with the "Bearer" scheme and the raw token.
 */
using System.Net.Http.Headers;

namespace TelreRex.Analytics.SDK;

public static class BearerAuthentication
{
    public static AuthenticationHeaderValue GetAuthenticationHeaderValue(this Bearer bearer)
    {
        return new AuthenticationHeaderValue("Bearer", bearer.Token);
    }
}
