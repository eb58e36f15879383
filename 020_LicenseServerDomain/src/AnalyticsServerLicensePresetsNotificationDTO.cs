using TelreRex.Enterprise.Domain.Shared;
using System.Text.Json.Serialization;

namespace LicenseServer.Domain;

/// <summary>
/// Имплементация на представлении данных о наборе лицензий для серверов аналитики
/// </summary>
public record AnalyticsServerLicensePresetsNotificationDTO(
    [property: JsonPropertyName("$type")] EntityChangeType Type, AnalyticsServerLicensePreset Preset
);
