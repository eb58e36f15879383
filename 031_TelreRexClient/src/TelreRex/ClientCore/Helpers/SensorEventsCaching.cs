/*
 * Caches analytics status events for one sensor's channel and gives SensorVM the event nearest to
 * a playback time. SetTime records the time, and when that time falls in a different half-day
 * window, it restarts an archive search that refills Events. Lookups then pick the closest event
 * at or after that time, if it is within 10 seconds. A one-slot semaphore marks a search in
 * progress: lookups return nothing while it is held, and closing waits for it before it clears the
 * events.
 */
using Catel;
using Catel.IoC;
using Catel.MVVM;
using Catel.Services;
using Catel.Windows.Threading;

using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Services;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace TelreRex.ClientCore.Helpers;

/// <summary>
/// Кеширование событий для определенной камеры.
/// </summary>
public class SensorEventsCaching : ViewModelBase
{
    public ISensorViewModel SensorVM { get; }
    private readonly EventSearchOperation<AnalyticsEventViewModel> _searchOperation;
    private readonly IArchiveEventsStream<AnalyticsEventViewModel> _eventStream;
    private readonly IEventsSearchInputDataProvider _inputDataProvider;

    /// <summary>
    /// Moves from Requesting to LongLoading (after 10 seconds with no event) to Ended, and is
    /// passed to SensorVM with every value.
    /// </summary>
    private EventsRequestingState EventsRequestingState;

    private Task taskRequesting = null;
    private CancellationTokenSource taskRequestingCancellationTokenSource;

    private IArchiveEventsReceiverReporter _reporter;

    private List<AnalyticsEventViewModel> Events { get; } = new();

    private readonly SemaphoreSlim _semaphore = new(1);

    private DateTime _currentTime;

    public SensorEventsCaching(ISensorViewModel sensorVM,
                               IArchiveEventsStreamFactory eventStreamFactory,
                               IConnectedServersProvider connectedServersProvider,
                               IChannelPresentationWatcher channelPresentationWatcher,
                               IDispatcherService dispatcherService)
    {
        SensorVM = sensorVM ?? throw new ArgumentNullException(nameof(sensorVM));
        _inputDataProvider = new EventsSearchInputDataProvider(
            new StubUserSettingsStorage(new EventSearchSection()),
            connectedServersProvider,
            dispatcherService,
            channelPresentationWatcher);
        // The search covers only the sensor's owning channel and only FemtoStatusEvent. The
        // MinValue/MaxValue range ensures the first SetTime with an ordinary date sees a changed
        // window and searches.
        _inputDataProvider.AddChannel(SensorVM.Sensor.ChannelOwner);
        _inputDataProvider.FilterEvents.Allow(typeof(FemtoStatusEvent));
        _inputDataProvider.StartTime = DateTime.MinValue;
        _inputDataProvider.EndTime = DateTime.MaxValue;

        // The dispatcher is the one current on the constructing thread, so reporter errors raised
        // during a search are marshalled there before reaching SensorVM.SetError.
        _reporter = new ArchiveEventsReporter(Dispatcher.CurrentDispatcher, msg => SensorVM.SetError(msg));


        _searchOperation = new EventSearchOperation<AnalyticsEventViewModel>(_inputDataProvider);
        _eventStream = eventStreamFactory.CreateVideoServerAnalyticsStream();
    }

    private async Task Search()
    {
        // Cancels a running search before waiting on the semaphore, so a new window's search does
        // not wait for the old one to run to completion.
        if (EventsRequestingState == EventsRequestingState.Requesting ||
            EventsRequestingState == EventsRequestingState.LongLoading)
        {
            _searchOperation.Cancel();
        }
        await _semaphore.WaitAsync();
        try
        {
            EventsRequestingState = EventsRequestingState.Requesting;
            taskRequestingCancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            var token = taskRequestingCancellationTokenSource.Token;
            // Timer for the long-loading state: unless its token is cancelled first (OnNewEvent
            // does this on the first event), it switches to LongLoading and pushes the state to
            // SensorVM through SetTime.
            taskRequesting = Task.Run(async () =>
            {
                await Task.Delay(10000, token);
                EventsRequestingState = EventsRequestingState.LongLoading;
                SetTime(_currentTime);
            }, token);
        }
        catch (Exception)
        {

        }

        try
        {
            // Cleared while the semaphore is held, so Events only ever holds results of the
            // current window.
            Events.Clear();
            await _searchOperation.SearchAsync(_eventStream, _reporter,
                OnNewEvent,
                count =>
                {

                }).ConfigureAwait(true);
        }
        catch (Exception)
        {
        }
        finally
        {
            _semaphore.Release();
            // Requesting and LongLoading are finalised as Ended; SetTime then re-runs the lookup
            // now that the semaphore is free.
            if (EventsRequestingState == EventsRequestingState.Requesting ||
                EventsRequestingState == EventsRequestingState.LongLoading)
            {
                EventsRequestingState = EventsRequestingState.Ended;
            }
            SetTime(_currentTime);
        }
    }

    private void OnNewEvent(AnalyticsEventViewModel obj)
    {
        Events.Add(obj);
        // The first event received stops the long-loading timer.
        taskRequestingCancellationTokenSource.Cancel();
    }

    private AnalyticsEventViewModel GetEventRequest(DateTime time)
    {
        // A count of 0 means a search holds the semaphore and Events is incomplete.
        if (_semaphore.CurrentCount == 0)
        {
            return null;
        }
        AnalyticsEventViewModel evt = null;
        try
        {
            var filteredEvent = Events.Where(x => x?.Timestamp >= time).ToArray();
            if (filteredEvent.Any())
            {
                // Example: at time 12:00:00, events at 11:59:58, 12:00:04 and 12:00:30 leave
                // 12:00:04 and 12:00:30 after filtering. 12:00:04 is closest and, being 4 seconds
                // away, is returned. If only 12:00:30 existed, the 30-second gap would give null.
                evt = filteredEvent.OrderBy(x => Math.Abs((x.Timestamp - time).TotalSeconds)).First();
                if (Math.Abs((evt.Timestamp - time).TotalSeconds) > 10)
                {
                    return null;
                }

            }
        }
        catch (Exception ex)
        {
        }
        return evt;
    }

    public void SetTime(DateTime time)
    {
        OnTime(time);

        var eventRequest = GetEventRequest(time);
        if (eventRequest != null)
        {
            // Finding an event ends any Requesting or LongLoading state.
            EventsRequestingState = EventsRequestingState.Ended;
        }

        SensorVM.SetValue(eventRequest?.Event, EventsRequestingState);
    }

    private void OnTime(DateTime time)
    {
        _currentTime = time;
        // Windows are half days. For example, 14:30 selects noon to DateEnd() of that day, and
        // 09:15 selects midnight to noon. A time of exactly 12:00:00 matches neither branch and
        // leaves the window unchanged.
        if (time > time.Date.AddHours(12))
        {
            if (_inputDataProvider.StartTime != time.Date.AddHours(12))
            {
                _inputDataProvider.StartTime = time.Date.AddHours(12);
                _inputDataProvider.EndTime = time.DateEnd();
                // Clears the shown value before the search starts; Search is started without being
                // awaited here.
                SensorVM.SetValue(null, EventsRequestingState);
                TaskWatcher.Watch(Search(), "Search failed");
            }
        }

        if (time < time.Date.AddHours(12))
        {
            if (_inputDataProvider.StartTime != time.Date)
            {
                _inputDataProvider.StartTime = time.Date;
                _inputDataProvider.EndTime = time.Date.AddHours(12);
                SensorVM.SetValue(null, EventsRequestingState);
                TaskWatcher.Watch(Search(), "Search failed");
            }
        }
    }

    protected override async Task OnClosedAsync(bool? result)
    {
        // Waits for any running search to finish, so Events is not modified while it is being
        // cleared.
        await _semaphore.WaitAsync();
        foreach (var eventVM in Events)
        {
            eventVM.Clear();
        }
        Events.Clear();

        _semaphore.Release();
        _semaphore.Dispose();
        await base.OnClosedAsync(result);
    }

    /// <summary>
    /// Diagnostic reporter that might help resolve issues if server complains.
    /// </summary>
    protected class ArchiveEventsReporter : IArchiveEventsReceiverReporter
    {
        private readonly Dispatcher _dispatcher;
        private readonly Action<string> _setError;


        public ArchiveEventsReporter(Dispatcher dispatcher, Action<string> setError)
        {
            _dispatcher = dispatcher;
            _setError = setError;
        }


        /// <summary>
        /// Set by any report and cleared only by Reset.
        /// </summary>
        public bool HasErrors { get; private set; }

        public void Reset()
        {
            HasErrors = false;
        }

        public void ReportNoDisks()
        {
            HasErrors = true;

            _dispatcher.BeginInvokeIfRequired(_setError, Client.Localization.Global.Language.ServerHasNotAnyDisk);
        }

        public void ReportConnectionsLimit()
        {
            HasErrors = true;

            _dispatcher.BeginInvokeIfRequired(_setError, Client.Localization.Global.Language.ArchiveConnectionsLimit);
        }

        public void ReportServerDisconnected()
        {
            HasErrors = true;

            _dispatcher.BeginInvokeIfRequired(_setError, Client.Localization.Global.Language.ServerDisconnectedWhileSearching);
        }
    }
}
