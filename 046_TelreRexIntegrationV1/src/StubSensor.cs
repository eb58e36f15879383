/*
 * Fallback sensor the factory returns for unrecognised properties.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

public class StubSensor(IServerChannel owner, Marker marker) : SensorBase(owner, marker)
{
	public override string DefaultName { get; } = "Неизвестный датчик";
}
