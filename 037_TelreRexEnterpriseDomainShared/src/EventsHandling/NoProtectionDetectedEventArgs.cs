using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
/// Args of the kinds that AnalyticsEventKindMap maps to this type; they carry only their time.
/// </summary>
[JsonDerivedType(typeof(NoProtectionDetectedEventArgs), "NoProtectionDetected")]
public record NoProtectionDetectedEventArgs(DateTime Timestamp) : IAnalyticsEventArgs;
