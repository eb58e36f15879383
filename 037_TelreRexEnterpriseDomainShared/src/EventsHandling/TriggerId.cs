/*
 * Wraps a Guid as a typed trigger identifier, ordered by its Guid, and hands JSON and string
 * conversion to converters named with a HandlingEventTrigger prefix.
 */
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonConverter(typeof(HandlingEventTriggerIdJsonConverter))]
[TypeConverter(typeof(HandlingEventTriggerIdConverter))]
public readonly record struct TriggerId(Guid InternalId)
    : IComparable<TriggerId>
{
    public byte[] ToByteArray() => InternalId.ToByteArray();

    public override string? ToString() => InternalId.ToString();

    public int CompareTo(TriggerId other) 
        => InternalId.CompareTo(other.InternalId);
}
