/*
 * Immutable pairing of a sensor id with a name, compared by value.
 */
namespace TelreRex.Enterprise.Domain.Shared
{
    public sealed record SensorIdentity(SensorId Id, string Name);
}
