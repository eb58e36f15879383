using TelreRex.Client.SDK.Events;

namespace TelreRex.IntegrationV1;

/// <summary>
/// Raises PinConnectedEvent when the pin's state turns true; the disconnected subscriber reports
/// false.
/// </summary>
internal class PinConnectedEventSubscriber : PropertyChangedEventSubscriber<PinConnectedEvent>
{
	private GpioPin Pin { get; }
	protected override string PropertyName => "State";

	public PinConnectedEventSubscriber(GpioPin pin)
		: base(pin)
	{
		Pin = pin ?? throw new ArgumentNullException(nameof(pin));
	}

	protected override void OnPropertyChanged()
	{
		if (Pin.State == true)
		{
			OnEventOccurred(new PinConnectedEvent(Pin.Marker) { Timestamp = Pin.ChannelOwner.Server.Time });
		}
	}
}
