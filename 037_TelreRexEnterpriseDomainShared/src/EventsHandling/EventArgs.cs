using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Описывает событие от аналитики
/// </summary>
[JsonDerivedType(typeof(IntrusionEventArgs), "Intrusion")]
public record IntrusionEventArgs(DateTime Timestamp, int AreaId) : IAnalyticsEventArgs;

/// <summary>
///     Описывает событие от аналитики
/// </summary>
[JsonDerivedType(typeof(SpeedEventArgs), "Speed")]
public record SpeedEventArgs(DateTime Timestamp, float Speed) : IAnalyticsEventArgs;

/// <summary>
///     Описывает идентификацию лица
/// </summary>
[JsonDerivedType(typeof(FaceIdentifiedEventArgs), "Face")]
public record FaceIdentifiedEventArgs(DateTime Timestamp, UserId UserId, UserGroupId[] GroupsIds) : IAnalyticsEventArgs;

/// <summary>
///     Описывает идентификацию номера вагона
/// </summary>
[JsonDerivedType(typeof(WagonNumberRecognizedEventArgs), "Wagon")]
public record WagonNumberRecognizedEventArgs(DateTime Timestamp, string Number, int Confidence, MovingDirection Direction, WagonType WagonType) : IAnalyticsEventArgs;

/// <summary>
///     Описывает событие от аналитики, а точнее факт перевыявления признака
/// </summary>
[JsonDerivedType(typeof(ObjectDetectedEventArgs), "ObjectDetected")]
public record ObjectDetectedEventArgs(DateTime Timestamp, int Confidence) : IAnalyticsEventArgs;

/// <summary>
///     Описывает событие от аналитики о определенной зоне на кадре
/// </summary>
[JsonDerivedType(typeof(ZoneEventArgs), "Zone")]
public record ZoneEventArgs(DateTime Timestamp, int ZoneId) : IAnalyticsEventArgs;

/// <summary>
///     Описывает событие от аналитики об области из конфигурации устройства аналитики
/// </summary>
[JsonDerivedType(typeof(DeviceEventArgs), "Device")]
public record DeviceEventArgs(DateTime Timestamp, int DeviceId) : IAnalyticsEventArgs;
