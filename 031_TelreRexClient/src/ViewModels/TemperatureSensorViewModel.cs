/*
 * Live temperature sensor view model. It subscribes to FemtoStatusEvent through the event
 * distributor of the sensor's channel owner and passes each event to SetValue with the Ended
 * state. Each SetValue call cancels the previous timer and starts a new 15-second one. If the
 * timer is not cancelled in time, the display falls back to the no-data text. Closing cancels the
 * pending timer.
 */
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels;

public class TemperatureSensorViewModel : BaseTemperatureSensorViewModel
{
    private IEventSubscription? _subscription;
    private CancellationTokenSource? _cts;

    private void TmpOnNewEvent(object? sender, SDK.Events.MarkerEvent? markerEvent)
    {
        // The base SetValue shows a temperature only when the event is a FemtoStatusEvent; any
        // other marker event yields the no-data text.
        SetValue((AnalyticsEvent?)markerEvent, ClientCore.Helpers.EventsRequestingState.Ended);
    }
    
    public TemperatureSensorViewModel(IGpioSensor sensor) : base(sensor) { }

    public override void SubscribeToServerEvents()
    {
        // This guard keeps repeated calls from creating a second subscription or attaching the
        // handler twice.
        if (_subscription == null)
        {
            var distributor = Sensor.ChannelOwner.GetEventDistributor();
            _subscription = distributor.SubscribeTo([typeof(FemtoStatusEvent)]);
            _subscription.NewEvent += TmpOnNewEvent;
        }
    }

    public override void UnsubscribeFromServerEvents()
    {
        if (_subscription != null)
        {
            // The handler is detached before disposal, and the field is nulled so that a later
            // subscribe creates a fresh subscription.
            _subscription.NewEvent -= TmpOnNewEvent;
            _subscription.Dispose();
            _subscription = null!;
        }
    }

    public override void SetValue(AnalyticsEvent? ev, EventsRequestingState state)
    {
        base.SetValue(ev, state);
        // The earlier timer is cancelled so that only the most recent value can trigger the
        // timeout reset.
        if (_cts != null)
        {
            _cts.Cancel();
            _cts.Dispose();
            _cts = null!;
        }
        _cts = new CancellationTokenSource();
        CancellationToken token = _cts.Token;
        try
        {
            _ = Task.Run(async () =>
            {
                await Task.Delay(15000, token);
                // This calls the base SetValue rather than the override, so the reset does not
                // start yet another timer. It runs on a thread-pool thread.
                base.SetValue(null, EventsRequestingState.Ended);
            }, token);
        }
        catch (TaskCanceledException)
        { }
        catch (OperationCanceledException)
        { }
    }

    public override IArchivedSensorViewModel? CreateArchivedViewModel() => new ArchiveTemperatureSensorViewModel(Sensor);

    protected override Task OnClosingAsync()
    {
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
        return base.OnClosingAsync();
    }
}
