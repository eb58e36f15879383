/*
 * Immutable record reporting a platform module pool's installed, used and free counts plus a
 * demo-mode flag, for JSON notifications.
 */
using System.Text.Json.Serialization;
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

/// <summary>
/// The module type is serialized under "$type"; all counts are unsigned.
/// </summary>
public record PlatformModulePoolStatusChangedNotificationDTO(
    [property: JsonPropertyName("$type")] PlatformModuleType Type,
    uint                                                     Installed,
    uint                                                     Used,
    uint                                                     Free,
    bool                                                     IsDemoMode
);
