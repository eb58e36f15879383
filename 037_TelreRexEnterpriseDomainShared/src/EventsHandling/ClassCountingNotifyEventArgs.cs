/*
 * Immutable analytics event carrying a timestamped count, a tracking duration and its source id.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
/// Pairs this record with the JSON type discriminator "ClassCountingNotify".
/// </summary>
[JsonDerivedType(typeof(ClassCountingNotifyEventArgs), "ClassCountingNotify")]
public record ClassCountingNotifyEventArgs(
    DateTime Timestamp,
    int Value,
    TimeSpan TrackingTime,
    int SourceId) : IAnalyticsEventArgs;
