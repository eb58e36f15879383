/*
 * Turns a sensor's readings into display text. SetValue is the single entry point: it records the
 * request state, then takes the temperature from a FemtoStatusEvent or, failing that, shows a
 * fixed status message for that state. Both initialization and a State change to false reset to
 * the Ended state, which shows the no-data message. Closing unsubscribes from server events first.
 * The subscription hooks do nothing here, and subclasses override them.
 */
using Catel.Data;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using System.Threading.Tasks;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels;

public abstract class BaseTemperatureSensorViewModel(IGpioSensor sensor) : SensorViewModel(sensor), IDiagnosable
{
    public string Default { get; } = "~°C";

    /// <summary>
    /// Error store that is exposed read-only through Diagnostic and emptied after initialization.
    /// </summary>
    private readonly ErrorsContainer _errors = new ErrorsContainer();

    public string Temperature
    {
        get => GetValue<string>(TemperatureProperty);
        protected set => SetValue(TemperatureProperty, value);
    }

    public static readonly PropertyData TemperatureProperty = RegisterProperty<BaseTemperatureSensorViewModel, string>(nameof(Temperature));
    
    public EventsRequestingState EventsRequestingState
    {
        get => GetValue<EventsRequestingState>(EventsRequestingStateProperty);
        protected set => SetValue(EventsRequestingStateProperty, value);
    }

    public static readonly PropertyData EventsRequestingStateProperty = RegisterProperty<BaseTemperatureSensorViewModel, EventsRequestingState>(nameof(EventsRequestingState));
    
    public IDiagnostic Diagnostic => _errors;

    protected override void BeforeInit()
    {
        // Starts every instance in the Ended state with the no-data text. Because SetValue is
        // virtual, an overriding subclass's version also runs here.
        SetValue(null, EventsRequestingState.Ended);
    }

    protected override void AfterInit()
    {
        _errors?.ClearErrors();
    }

    protected override Task CloseAsync()
    {
        // Subscriptions are dropped before the base close so that no event handler runs on a
        // closing view model.
        UnsubscribeFromServerEvents();
        return base.CloseAsync();
    }

    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(State))
        {
            // Only an explicit false resets the display; a null or true State leaves the current
            // text in place.
            if (State.HasValue)
            {
                if (false == State.Value)
                {
                    SetValue(null, EventsRequestingState.Ended);
                }
            }
        }
    }

    public override void SubscribeToServerEvents() { }

    public override void UnsubscribeFromServerEvents() { }

    public override IArchivedSensorViewModel? CreateArchivedViewModel() => null;

    public override void SetValue(AnalyticsEvent? ev, EventsRequestingState state)
    {
        EventsRequestingState = state;
        // An event that carries a temperature overrides the state text, whatever the state is. Any
        // other event type falls through to the state switch.
        if (ev is FemtoStatusEvent femtoStatusEvent)
        {
            Temperature = femtoStatusEvent.Temperature;
            return;
        }
        switch (state)
        {
            case EventsRequestingState.Requesting:
                // Requesting blanks the text. A state value not listed below leaves Temperature
                // unchanged, though EventsRequestingState has already been updated.
                Temperature = "";
                break;
            case EventsRequestingState.Failed:
                Temperature = "Ошибка получения данных";
                break;
            case EventsRequestingState.LongLoading:
                Temperature = "Долгое получение данных";
                break;
            case EventsRequestingState.Ended:
                Temperature = "Нет данных";
                break;
        }
    }

    public override void SetError(string msg)
    {
        // The message replaces the temperature text. EventsRequestingState keeps its last value.
        Temperature = msg;
    }
}
