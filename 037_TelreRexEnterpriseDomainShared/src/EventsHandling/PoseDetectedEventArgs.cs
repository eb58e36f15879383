using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
/// Args of the kinds that AnalyticsEventKindMap maps to this type; they carry only their time.
/// </summary>
[JsonDerivedType(typeof(PoseDetectedEventArgs), "PoseDetected")]
public record PoseDetectedEventArgs(DateTime Timestamp) : IAnalyticsEventArgs;
