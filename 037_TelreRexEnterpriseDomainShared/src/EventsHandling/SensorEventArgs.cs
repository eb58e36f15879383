namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public record SensorEventArgs<T>(DateTime Timestamp, T Value) : ISensorEventArgs
    where T : notnull
{
    object ISensorEventArgs.Value => Value;
}
