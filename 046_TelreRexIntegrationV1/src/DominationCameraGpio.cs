using System.Collections.Specialized;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Collections;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The pins and sensors of a channel, made again whenever the server's lists of them change.
/// </summary>
public sealed class DominationCameraGpio : ICameraGpio, IDisposable
{
	private readonly DominationServerChannel _owner;
	private readonly AdvancedObservableCollection<ICameraInPin> _inPins = new();
	private readonly AdvancedObservableCollection<ICameraOutPin> _outPins = new();
	private readonly AdvancedObservableCollection<IGpioSensor> _sensors = new();

	public IReadOnlyObservableCollection<ICameraInPin> InPins => _inPins;

	public IReadOnlyObservableCollection<ICameraOutPin> OutPins => _outPins;

	public IReadOnlyObservableCollection<IGpioSensor> Sensors => _sensors;

	public DominationCameraGpio(DominationServerChannel owner)
	{
		_owner = owner ?? throw new ArgumentNullException(nameof(owner));
		var gpio = _owner.Channel.Gpio;
		((INotifyCollectionChanged)gpio.InPins).CollectionChanged += InPins_CollectionChanged;
		((INotifyCollectionChanged)gpio.OutPins).CollectionChanged += OutPins_CollectionChanged;
		((INotifyCollectionChanged)gpio.Sensors).CollectionChanged += Sensors_CollectionChanged;
		InPins_CollectionChanged(null, null);
		OutPins_CollectionChanged(null, null);
		Sensors_CollectionChanged(null, null);
	}

	private void InPins_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
	{
		var gpio = _owner.Channel.Gpio;
		lock (gpio.InPinsSyncRoot)
			Replace(_inPins, gpio.InPins.Select((pin, index) => new GpioInPin(pin, Marker.ForCameraPin(_owner.Marker, true, index), index, _owner)));
	}

	private void OutPins_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
	{
		var gpio = _owner.Channel.Gpio;
		lock (gpio.OutPinsSyncRoot)
			Replace(_outPins, gpio.OutPins.Select((pin, index) => new GpioOutPin(pin, Marker.ForCameraPin(_owner.Marker, false, index), index, _owner)));
	}

	private void Sensors_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs? e)
	{
		var gpio = _owner.Channel.Gpio;
		lock (gpio.SensorsSyncRoot)
			Replace(_sensors, gpio.Sensors.Select(sensor => SensorFactory.CreateSensor(_owner, sensor)));
	}

	private static void Replace<T>(AdvancedObservableCollection<T> collection, IEnumerable<T> items)
	{
		var newItems = items.ToList();
		lock (collection.SyncRoot)
		{
			collection.Clear();
			collection.AddItems(newItems);
		}
	}

	public void Dispose()
	{
		var gpio = _owner.Channel.Gpio;
		((INotifyCollectionChanged)gpio.InPins).CollectionChanged -= InPins_CollectionChanged;
		((INotifyCollectionChanged)gpio.OutPins).CollectionChanged -= OutPins_CollectionChanged;
		((INotifyCollectionChanged)gpio.Sensors).CollectionChanged -= Sensors_CollectionChanged;
	}
}
