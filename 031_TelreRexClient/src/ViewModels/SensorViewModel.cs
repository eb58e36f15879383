using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;

namespace TelreRex.Client.ViewModels;

/// <summary>
/// Base of the sensor glyphs of a video cell: the sensor, its known state (null while unknown) and
/// the life cycle of its subscription to the server's events. BeforeInit runs when the view model
/// is built, AfterInit once the sensor is set.
/// </summary>
public abstract class SensorViewModel : ViewModelBase, ISensorViewModel, IGlyphViewModel
{
    protected SensorViewModel(IGpioSensor sensor)
    {
        BeforeInit();
        Sensor = sensor ?? throw new System.ArgumentNullException(nameof(sensor));
        AfterInit();
    }

    public IGpioSensor Sensor
    {
        get => GetValue<IGpioSensor>(SensorProperty);
        private set => SetValue(SensorProperty, value);
    }

    public static readonly PropertyData SensorProperty = RegisterProperty<SensorViewModel, IGpioSensor>(nameof(Sensor));

    public string Name => Sensor?.Name;

    public bool? State
    {
        get => GetValue<bool?>(StateProperty);
        set => SetValue(StateProperty, value);
    }

    public static readonly PropertyData StateProperty = RegisterProperty<SensorViewModel, bool?>(nameof(State));

    public Command<IGlyphViewModel> RemoveGlyphCommand
    {
        get => GetValue<Command<IGlyphViewModel>>(RemoveGlyphCommandProperty);
        set => SetValue(RemoveGlyphCommandProperty, value);
    }

    public static readonly PropertyData RemoveGlyphCommandProperty =
        RegisterProperty<SensorViewModel, Command<IGlyphViewModel>>(nameof(RemoveGlyphCommand));

    protected virtual void BeforeInit() { }

    protected virtual void AfterInit() { }

    /// <summary>
    /// A sensor object of the same marker replaces the old one (its channel reconnected); the
    /// subscription moves to it.
    /// </summary>
    public void UpdateModel(object model)
    {
        if (model is not IGpioSensor sensor || ReferenceEquals(sensor, Sensor))
            return;

        UnsubscribeFromServerEvents();
        Sensor = sensor;
        RaisePropertyChanged(nameof(Name));
        SubscribeToServerEvents();
    }

    public abstract void SubscribeToServerEvents();

    public abstract void UnsubscribeFromServerEvents();

    /// <summary>
    /// The view model that shows this sensor in the archive; null for none.
    /// </summary>
    public abstract IArchivedSensorViewModel? CreateArchivedViewModel();

    public abstract void SetValue(AnalyticsEvent? ev, EventsRequestingState state);

    public abstract void SetError(string msg);
}
