/*
 * Sensor created for temperature properties; only its default name differs.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

public class TemperatureSensor(IServerChannel owner, Marker marker) : SensorBase(owner, marker)
{
	public override string DefaultName { get; } = "Датчик температуры";
}
