namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Sensor unique identifier
/// </summary>
public readonly record struct SensorId(Guid InternalId)
{
    public override string ToString() => InternalId.ToString();
}
