/*
 * Immutable analytics event carrying a timestamp, an integer value and a tracking duration.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(ClassViolatedEventArgs), "ClassViolated")]
public record ClassViolatedEventArgs(DateTime Timestamp, int Value, TimeSpan TrackingTime) : IAnalyticsEventArgs;
