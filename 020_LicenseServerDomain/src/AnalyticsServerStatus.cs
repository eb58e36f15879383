namespace LicenseServer.Domain;

/// <summary>
/// Используется для указания статуса сервера видеоаналитики
/// по отношению к лицензированию
/// </summary>
/// <param name="State">Состояние сервера видеоаналитики</param>
/// <param name="RequestsStatistic">Статистика о поступивших запросах от клиентов</param>
public record AnalyticsServerStatus(
    ServerLicenseState State,
    AnalyticsServerRequestsStatistic RequestsStatistic)
{
    /// <summary>
    /// Статус для случая, если сервер видеоаналитики недоступен
    /// </summary>
    public static readonly AnalyticsServerStatus Empty = new(ServerLicenseState.HasNotGotAnyLicense,
        new AnalyticsServerRequestsStatistic(ReceivedInvalidCaptureRequest: false,
            ReceivedInvalidReleaseRequest: false));
};
