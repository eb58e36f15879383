/*
 * An event carrying only its timestamp, tagged "Timer" for polymorphic JSON.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(TimerEvent), "Timer")]
public record TimerEvent
    (DateTime TimeStamp)
    : IEvent;
