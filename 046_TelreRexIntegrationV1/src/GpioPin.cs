using System.ComponentModel;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// A pin of a channel as the server describes it: its caption (or a default name with its
/// number) and its state, whose changes it passes on.
/// </summary>
public abstract class GpioPin : NotifyObject, ICameraPin
{
	private readonly PinProperties _pin;

	public Marker Marker { get; }

	public int Index { get; }

	public string Name => string.IsNullOrWhiteSpace(_pin.Caption) ? $"{GetDefaultName()} {Index + 1}" : _pin.Caption;

	public bool? State => _pin.State;

	public IServerChannel ChannelOwner { get; }

	protected GpioPin(PinProperties pin, Marker marker, int index, IServerChannel owner)
	{
		_pin = pin ?? throw new ArgumentNullException(nameof(pin));
		Marker = marker ?? throw new ArgumentNullException(nameof(marker));
		Index = index;
		ChannelOwner = owner ?? throw new ArgumentNullException(nameof(owner));
		_pin.PropertyChanged += Pin_PropertyChanged;
	}

	public IEventDistributor GetEventDistributor() => new DominationPinEventDistributor(this);

	protected abstract string GetDefaultName();

	private void Pin_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(PinProperties.State))
			OnPropertyChanged(nameof(State));
		else if (e.PropertyName == nameof(PinProperties.Caption))
			OnPropertyChanged(nameof(Name));
	}
}
