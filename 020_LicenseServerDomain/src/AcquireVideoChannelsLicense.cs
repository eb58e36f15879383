using System.Text.Json.Serialization;

namespace LicenseServer.Domain;

/// <summary>
/// Запрос на получение лицензии на видеоканалы сервера видеоистории.
/// </summary>
/// <param name="ServerId">Уникальный идентификатор сервера видеоистории, полученный при регистрации.</param>
/// <param name="ChannelsCount">Количество каналов, которое фактически будет использоваться.</param>
/// <param name="IdempotencyKey">Идентификатор запроса для защиты от дублированных запросов.</param>
/// <param name="Signature">Подпись аргументов.</param>
public record AcquireVideoChannelsLicenseRequest(TelreRex.Enterprise.Domain.Shared.VideoServerId ServerId, uint ChannelsCount, IdempotencyKey IdempotencyKey, Signature Signature);

/// <summary>
/// Ответ на запрос лицензии.
/// </summary>
/// <param name="ServerId">Уникальный идентификатор сервера видеоистории.</param>
/// <param name="ChannelsCount">Фактическое число видеоканалов.</param>
/// <param name="IsDemo">Истинно, когда клиент работает в демонстрационном режиме из-за отсутствия действительной лицензии.</param>
/// <param name="IdempotencyKey">Идентификатор запроса для защиты от дублированных запросов.</param>
/// <param name="Signature">Подпись ответа. В определении подписи не участвует IsDemo.</param>
public record AcquireVideoChannelsLicenseResponse(TelreRex.Enterprise.Domain.Shared.VideoServerId ServerId, uint ChannelsCount, bool IsDemo, IdempotencyKey IdempotencyKey, Signature Signature);
