using System.Text.Json.Serialization;

namespace LicenseServer.Domain;

/// <summary>
/// Запрос на получение лицензии для сервера аналитики.
/// </summary>
/// <param name="ServerName">Имя сервера, полученное клиентом из Windows API или OC Linux (на Linux в долларах).</param>
/// <param name="RequiringLicense">Лицензия, которую клиент требует.</param>
public record AcquireAnalyticsLicenseRequest(string ServerName, AnalyticsServerLicense RequiringLicense, IdempotencyKey IdempotencyKey, Signature Signature);

/// <summary>
/// Запрос на освобождение лицензии для сервера аналитики.
/// </summary>
public record ReleaseAnalyticsLicenseRequest(IdempotencyKey IdempotencyKey, Signature Signature);

/// <summary>
/// Ответ на запрос лицензии от сервера аналитики.
/// </summary>
/// <param name="License">Лицензия, которую может использовать клиент для работы.</param>
/// <param name="IdempotencyKey">Ключ идентификатор запроса для возможности повторного запроса.</param>
/// <param name="Signature">Подпись ответа гарантируете подлинность ответа, потому что не составляет тайны как собран ответ.</param>
public record AcquireAnalyticsLicenseResponse(AnalyticsServerLicense License, IdempotencyKey IdempotencyKey, Signature Signature);

/// <summary>
/// Элемент списка запросов на аналитику
/// </summary>
/// <param name="ServerId">Уникальный идентификатор сервера. Не совпадает с идентификатором в кодах.</param>
/// <param name="Timestamp">Таймстамп получения и записи в базу данных.</param>
/// <param name="ServerName">Имя сервера, полученное из операционной системы.</param>
/// <param name="RequiringLicense">Требуемая лицензия (отладочная, коммерческая).</param>
public record AnalyticsRequestsListItem(TelreRex.Enterprise.Domain.Shared.AnalyticsServerId ServerId, DateTime Timestamp, string ServerName, AnalyticsServerLicense RequiringLicense);
