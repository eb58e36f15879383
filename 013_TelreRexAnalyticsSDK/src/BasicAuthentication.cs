/*
 * Builds an HTTP Basic authorization header from a ServerUser. It joins the name and password with
 * a colon, encodes the pair as UTF-8 and base64-encodes the bytes.
 */
using System;
using System.Net.Http.Headers;
using System.Text;

namespace TelreRex.Analytics.SDK;

public static class BasicAuthentication
{
    public static string GetEncodedUserCredentials(this ServerUser user) {
        string userCredentials = user.UserName + ":" + user.UserPassword;
        var bytes = Encoding.UTF8.GetBytes(userCredentials);
        return Convert.ToBase64String(bytes);
    }

    public static AuthenticationHeaderValue GetAuthenticationHeaderValue(this ServerUser user) {
        return new AuthenticationHeaderValue("Basic", user.GetEncodedUserCredentials());
    }
}
