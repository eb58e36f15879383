/*
 * Tracks a channel's sensor collection for a view. Each sensor is subscribed to video analytics
 * while the view model is open, and HasSensors follows the collection's count. The constructor
 * subscribes the current sensors and hooks CollectionChanged. OnCollectionChanged unsubscribes
 * removed items and resubscribes every remaining one. CloseAsync unsubscribes all sensors and
 * unhooks the handler before the base close.
 */
using System.Collections.Specialized;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.UICommon.Collections;

namespace TelreRex.ConfiguratorCore.ViewModels.Configurators.ChannelSettings;

public class SensorDataViewModel : ViewModelBase
{
    public static readonly PropertyData ValueProperty = RegisterProperty<SensorDataViewModel, string>(x => x.Value);
    private readonly ReadOnlySyncObservableCollection<SensorBase> _channelSensors;

    public ReadOnlySyncObservableCollection<SensorBase> ChannelSensors => _channelSensors;

    public string Value
    {
        get => GetValue<string>(ValueProperty);
        private set => SetValue(ValueProperty, value);
    }


    public static readonly PropertyData HasSensorsProperty = RegisterProperty<SensorDataViewModel, bool>(x => x.HasSensors);

    public bool HasSensors
    {
        get => GetValue<bool>(HasSensorsProperty);
        private set => SetValue(HasSensorsProperty, value);
    }
    public SensorDataViewModel(ReadOnlySyncObservableCollection<SensorBase> channelSensors)
    {
        _channelSensors = channelSensors ?? throw new ArgumentNullException(nameof(channelSensors));
        _channelSensors.CollectionChanged += OnCollectionChanged;

        HasSensors = _channelSensors.Count > 0;

        foreach (var item in _channelSensors)
        {
            item.SubscribeVideoAnalytics();
        }
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems != null)
        {
            foreach (var item in e.OldItems.OfType<SensorBase>())
            {
                item.UnsubscribeVideoAnalytics();
            }
        }

        // Every sensor still in the sender collection is subscribed again, not only the added
        // ones, so SubscribeVideoAnalytics can be called more than once on the same sensor.
        if (sender is IReadOnlyList<SensorBase> collection)
        {
            foreach (var item in collection)
            {
                item.SubscribeVideoAnalytics();
            }
        }

        // HasSensors is recomputed after every change, so removing the last sensor sets it to
        // false.
        HasSensors = _channelSensors.Count > 0;
    }

    protected override async Task CloseAsync()
    {
        foreach (var item in _channelSensors)
        {
            item.UnsubscribeVideoAnalytics();
        }

        // Unhooking after the unsubscribe loop keeps the shared collection from holding this
        // closed view model through the handler.
        _channelSensors.CollectionChanged -= OnCollectionChanged;

        await base.CloseAsync();
    }
}
