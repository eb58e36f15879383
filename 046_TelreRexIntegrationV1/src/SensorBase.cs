/*
 * Common base for sensors: it rejects a null owner or marker and takes its name from the
 * subclass's default.
 */
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

public abstract class SensorBase : IGpioSensor
{
	public abstract string DefaultName { get; }
	public Marker Marker { get; }
	public string Name { get; }
	public IServerChannel ChannelOwner { get; }

	protected SensorBase(IServerChannel owner, Marker marker)
	{
		ChannelOwner = owner ?? throw new ArgumentNullException(nameof(owner));
		Marker = marker ?? throw new ArgumentNullException(nameof(marker));
		// This works because subclass auto-property initializers run before this base constructor;
		// a null default becomes an empty name.
		Name = DefaultName ?? "";
	}

	public void Dispose()
	{
		
	}
}
