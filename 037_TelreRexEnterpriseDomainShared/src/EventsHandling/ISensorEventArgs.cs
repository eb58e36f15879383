using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     A value read from a sensor; <see cref="SensorEventArgsJsonConverter"/> writes its type with it
/// </summary>
[JsonConverter(typeof(SensorEventArgsJsonConverter))]
public interface ISensorEventArgs : IEventArgs
{
    object Value { get; }
}
