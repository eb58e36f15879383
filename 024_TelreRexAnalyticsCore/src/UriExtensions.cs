/*
 * Reads the login and password from a URI's user info. The two single-value helpers call
 * GetUsernamePassword and keep one half. A null URI or blank user info gives two empty strings.
 */
namespace TelreRex.Analytics.Core
{
    using System;

    public static class UriExtensions
    {
        public static string GetUsername(this Uri uri)
        {
            var (login, _) = uri.GetUsernamePassword();
            return login;
        }

        public static string GetPassword(this Uri uri)
        {
            var (_, password) = uri.GetUsernamePassword();
            return password;
        }

        public static (string, string) GetUsernamePassword(this Uri uri)
        {
            if (uri == null || string.IsNullOrWhiteSpace(uri.UserInfo))
            {
                return (string.Empty, string.Empty);
            }

            // The user info is split at the first colon only. A login without a colon gives an
            // empty password.
            var parts = uri.GetComponents(UriComponents.UserInfo, UriFormat.SafeUnescaped).Split(new[] { ':' }, 2);
            // For user info "admin:a:b", the login is "admin" and the password is "a:b". Each half
            // is unescaped again after the split.
            var login = parts.Length > 0 ? Uri.UnescapeDataString(parts[0]) : string.Empty;
            var password = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            return (login, password);
        }
    }
}
