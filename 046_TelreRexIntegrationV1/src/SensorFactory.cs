/*
 * Chooses the sensor class from the runtime type of the properties; unrecognised or null
 * properties yield a StubSensor, and the marker comes from the owner.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

public static class SensorFactory
{
	public static IGpioSensor CreateSensor(IServerChannel owner, SensorProperties props) => props switch
	{
		TemperatureSensorProperties => new TemperatureSensor(owner, owner.Marker),
		_ => new StubSensor(owner, owner.Marker)
	};
}
