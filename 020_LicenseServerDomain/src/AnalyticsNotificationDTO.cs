/*
 * Immutable record carrying an analytics server's identifier and status, with its notification
 * type serialized under the JSON key "$type".
 */
using System.Text.Json.Serialization;
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

public record AnalyticsNotificationDTO(
    [property: JsonPropertyName("$type")] AnalyticsNotificationType Type, AnalyticsServerId ServerId, AnalyticsServerStatus Status
);
