using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer.Reports;

/// <summary>
/// Параметры запросов к серверу аналитики.
/// </summary>
public static class AuthServerParameter
{
    /// <summary>
    /// Параметры для авторизации с аутентификацией пользователя.
    /// </summary>
    /// <param name="server">Сервер.</param>
    /// <param name="requestTimeout">Таймаут запроса.</param>
    public static Analytics.SDK.Http.RequestParameters GetParameters(this AnalyticsServer server,
        TimeSpan requestTimeout)
        => new()
        {
            ServerAddress = server.ServerUri,
            Timeout = requestTimeout,
            User = AnalyticsServerFeatures.IsJwtGetSupported(server) || AnalyticsServerFeatures.IsJwtPostSupported(server)
                ? null
                : server.ServerUser
        };
}
