/*
 * Event argument records that carry only a timestamp, each tagged with its own JSON type
 * discriminator string.
 */
using System;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(EmptyEventArgs), "Empty")]
public record EmptyEventArgs(DateTime Timestamp) : IEventArgs;

[JsonDerivedType(typeof(EmptyAnalyticsEventArgs), "EmptyAnalytics")]
public record EmptyAnalyticsEventArgs(DateTime Timestamp) : IAnalyticsEventArgs
{
}
