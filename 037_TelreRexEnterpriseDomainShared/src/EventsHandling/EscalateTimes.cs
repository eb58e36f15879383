/*
 * Holds one escalation delay per handling-event severity, so callers can pick the delay for a
 * given severity.
 */
using System.Text.Json.Serialization;
using TelreRex.Client.ViewModels;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public record EscalateTimes(TimeSpan Low,TimeSpan Medium ,TimeSpan High ,TimeSpan Critical )
{
    /// <summary>
    /// Maps each severity to its field, e.g. Hi returns High; any value other than the four named
    /// ones throws ArgumentOutOfRangeException.
    /// </summary>
    public TimeSpan this[HandlingEventSeverity severity] =>
        severity switch
        {
            HandlingEventSeverity.Low => Low,
            HandlingEventSeverity.Medium => Medium,
            HandlingEventSeverity.Hi => High,
            HandlingEventSeverity.Critical => Critical,
            _ => throw new ArgumentOutOfRangeException(nameof(severity), severity, null)
        };
}
