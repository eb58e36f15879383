/*
 * Turns either raw UI field text (FromInput) or a source URI (TryParse) into one immutable set of
 * host, port, login and password with defaults filled in. It can also turn those values back into
 * a source URI or an HTTP admin-panel link. Both factories use the same private normalizers, so a
 * blank host becomes localhost, a blank login becomes admin, and a missing or out-of-range port
 * becomes 80. In TryParse, query-string parameters win over the URI's own authority and user-info
 * parts, which in turn win over the defaults. Instances have only getters, so changing a field
 * means building a new instance.
 */
using System.Collections.Generic;
using System;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// Нормализованные параметры подключения к внешнему источнику SOKOL.
/// </summary>
internal sealed class ExternalSourceConnectionSettings
{
    private const string DefaultHost = "localhost";
    private const int DefaultPort = 80;
    private const string DefaultLogin = "admin";

    private ExternalSourceConnectionSettings(string host, int port, string login, string password)
    {
        Host = host;
        Port = port;
        Login = login;
        Password = password;
    }

    /// <summary>
    /// Хост источника SOKOL.
    /// </summary>
    public string Host { get; }

    /// <summary>
    /// Порт источника SOKOL.
    /// </summary>
    public int Port { get; }

    /// <summary>
    /// Логин для авторизации.
    /// </summary>
    public string Login { get; }

    /// <summary>
    /// Пароль для авторизации.
    /// </summary>
    public string Password { get; }

    /// <summary>
    /// Создаёт настройки подключения из значений полей UI.
    /// </summary>
    public static ExternalSourceConnectionSettings FromInput(string host, string port, string login, string password)
    {
        // Example: host " cam ", port "99999", login "" and password null give cam, 80, admin and
        // an empty password, because ParsePort rejects anything outside 1 to 65535.
        return new ExternalSourceConnectionSettings(
            NormalizeHostOrDefault(host),
            ParsePort(port) ?? DefaultPort,
            NormalizeLoginOrDefault(login),
            password ?? string.Empty);
    }

    /// <summary>
    /// Пытается разобрать URI SOKOL-источника.
    /// </summary>
    public static bool TryParse(string? source, out ExternalSourceConnectionSettings? settings)
    {
        settings = null;

        // A relative or unparseable string fails here and leaves settings null; once past this
        // check the method always succeeds.
        if (!Uri.TryCreate(source, UriKind.Absolute, out var uri))
        {
            return false;
        }

        var query = ParseQuery(uri.Query);
        // A URI without an authority has an empty Host, so the host query parameter is used in its
        // place.
        var host = string.IsNullOrWhiteSpace(uri.Host)
            ? GetQueryValue(query, "host") ?? DefaultHost
            : uri.Host;

        var (login, password) = ResolveCredentials(uri, query);

        settings = new ExternalSourceConnectionSettings(
            NormalizeHostOrDefault(host),
            ResolvePort(uri, query),
            NormalizeLoginOrDefault(login),
            password);

        return true;
    }

    /// <summary>
    /// Собирает URI источника по протоколу и текущим параметрам подключения.
    /// </summary>
    public string BuildSourceUri(string scheme)
    {
        var builder = new UriBuilder
        {
            Scheme = scheme,
            Host = Host,
            Port = Port,
            UserName = Login,
            Password = Password,
            Path = "/",
        };

        // builder.Uri throws if the parts do not form a valid URI, unlike BuildAdminPanelUrl,
        // which catches the failure.
        return builder.Uri.ToString();
    }

    /// <summary>
    /// Создаёт ссылку на web-панель SOKOL по host/port.
    /// </summary>
    public string BuildAdminPanelUrl()
    {
        try
        {
            var builder = new UriBuilder(Uri.UriSchemeHttp, Host, Port);
            return builder.Uri.GetLeftPart(UriPartial.Authority);
        }
        catch
        {
            return string.Empty;
        }
    }

    private static string NormalizeHostOrDefault(string? host)
    {
        return string.IsNullOrWhiteSpace(host) ? DefaultHost : host.Trim();
    }

    private static string NormalizeLoginOrDefault(string? login)
    {
        return string.IsNullOrWhiteSpace(login) ? DefaultLogin : login.Trim();
    }

    private static int ResolvePort(Uri uri, IReadOnlyDictionary<string, string> query)
    {
        var portFromQuery = ParsePort(GetQueryValue(query, "port"));
        if (portFromQuery is > 0)
        {
            return portFromQuery.Value;
        }

        if (!uri.IsDefaultPort && uri.Port > 0)
        {
            return uri.Port;
        }

        return DefaultPort;
    }

    private static (string Login, string Password) ResolveCredentials(Uri uri, IReadOnlyDictionary<string, string> query)
    {
        var loginFromQuery = GetQueryValue(query, "username");
        var passwordFromQuery = GetQueryValue(query, "password");

        if (string.IsNullOrWhiteSpace(loginFromQuery) || string.IsNullOrWhiteSpace(passwordFromQuery))
        {
            var (userInfoLogin, userInfoPassword) = ParseUserInfo(uri.UserInfo);

            if (string.IsNullOrWhiteSpace(loginFromQuery))
            {
                loginFromQuery = userInfoLogin;
            }

            if (string.IsNullOrWhiteSpace(passwordFromQuery))
            {
                passwordFromQuery = userInfoPassword;
            }
        }

        return (
            string.IsNullOrWhiteSpace(loginFromQuery) ? DefaultLogin : loginFromQuery,
            string.IsNullOrWhiteSpace(passwordFromQuery) ? string.Empty : passwordFromQuery);
    }

    private static (string Login, string Password) ParseUserInfo(string? userInfo)
    {
        if (string.IsNullOrWhiteSpace(userInfo))
        {
            return (string.Empty, string.Empty);
        }

        // Splitting only at the first colon keeps any later colons inside the password; both parts
        // are percent-decoded, so p%40ss becomes p@ss.
        var values = userInfo.Split(':', 2, StringSplitOptions.TrimEntries);
        var login = values.Length > 0 && !string.IsNullOrWhiteSpace(values[0])
            ? Uri.UnescapeDataString(values[0])
            : string.Empty;
        var password = values.Length == 2 && !string.IsNullOrWhiteSpace(values[1])
            ? Uri.UnescapeDataString(values[1])
            : string.Empty;

        return (login, password);
    }

    private static int? ParsePort(string? value)
    {
        // Returns null for null, non-numeric, zero, negative or above-65535 text, so each caller
        // picks its own fallback.
        return int.TryParse(value, out var port) && port > 0 && port <= ushort.MaxValue
            ? port
            : null;
    }

    private static string? GetQueryValue(IReadOnlyDictionary<string, string> query, string key)
    {
        // An empty value counts as missing, so ?port= behaves like no port parameter at all.
        return query.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value)
            ? value
            : null;
    }

    private static Dictionary<string, string> ParseQuery(string? query)
    {
        // Keys compare case-insensitively, so Host and host are the same parameter; a later
        // duplicate overwrites an earlier one.
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        if (string.IsNullOrWhiteSpace(query))
        {
            return result;
        }

        var pairs = query.TrimStart('?')
            .Split('&', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        foreach (var pair in pairs)
        {
            var keyValue = pair.Split('=', 2, StringSplitOptions.None);
            if (keyValue.Length == 0 || string.IsNullOrWhiteSpace(keyValue[0]))
            {
                continue;
            }

            // A plus sign becomes a space before percent-decoding, so a literal plus must arrive
            // as %2B; a pair without '=' is stored with an empty value.
            var key = Uri.UnescapeDataString(keyValue[0].Replace("+", " ", StringComparison.Ordinal));
            var value = keyValue.Length == 2
                ? Uri.UnescapeDataString(keyValue[1].Replace("+", " ", StringComparison.Ordinal))
                : string.Empty;

            result[key] = value;
        }

        return result;
    }
}
