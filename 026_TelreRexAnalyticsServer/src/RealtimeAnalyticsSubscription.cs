/*
 * Manages one realtime analytics subscription to a server: callers submit filters through Set and
 * read converted events from the Events channel. Set validates the request, builds an
 * EventsStreamFilter and pushes it into a one-slot filter channel. A single background loop,
 * ApplyFiltersAsync, takes the latest filter, stops the stream running for the previous one and
 * starts an EventStream for the new one. Each stream's events go into a bounded events channel,
 * and read timeouts reconnect with the same filter. Server disconnection or Dispose completes both
 * channels, which ends the filter loop and lets readers of Events finish.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Channels;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Logging;
using TelreRex.UICommon;
using AnalyticsEvent = TelreRex.Client.SDK.AnalyticsEvent;
using Channel = System.Threading.Channels.Channel;

namespace TelreRex.AnalyticsServer;

public class RealtimeAnalyticsSubscription : IRealtimeAnalyticsSubscription
{
    private const int MaxEventCapacity = 10;

    private const int MaxFilterCapacity = 1;
    private readonly AnalyticsServer _analyticsServer;
    private readonly CancellationToken _serverDisconnected;
    private readonly IDisposable _disconnectedSub;
    private Marker ServerMarker => _analyticsServer.Marker;
    
    /// <summary>
    /// Holds one pending filter; with DropOldest a newer filter written before the loop reads
    /// replaces the older one, so only the latest request is applied. Example: three quick Set
    /// calls leave only the third filter to be read.
    /// </summary>
    private readonly Channel<EventsStreamFilter> _streamFilterOperations = Channel.CreateBounded<EventsStreamFilter>(new BoundedChannelOptions(MaxFilterCapacity)
    {
        SingleReader = true,
        SingleWriter = true,
        AllowSynchronousContinuations = false,
        FullMode = BoundedChannelFullMode.DropOldest
    });
    
    /// <summary>
    /// FullMode Wait only affects awaited writes; OnNewEvent uses TryWrite, which returns false
    /// instead of waiting when ten events are queued.
    /// </summary>
    private readonly Channel<AnalyticsEvent> _eventsChannel = Channel.CreateBounded<AnalyticsEvent>(new BoundedChannelOptions(MaxEventCapacity)
    {
        SingleReader = true,
        SingleWriter = true,
        AllowSynchronousContinuations = false,
        FullMode = BoundedChannelFullMode.Wait
    });

    public ChannelReader<AnalyticsEvent> Events => _eventsChannel.Reader;
    private Microsoft.Extensions.Logging.ILogger _logger;
    private Microsoft.Extensions.Logging.ILogger _eventLogger;
    /// <summary>
    /// Stays Task.CompletedTask until the first non-empty filter starts ApplyFiltersAsync; it is
    /// never reset, so one filter loop serves the whole subscription.
    /// </summary>
    private Task _filterProcessingTask = Task.CompletedTask;

    public RealtimeAnalyticsSubscription(AnalyticsServer analyticsServer, Microsoft.Extensions.Logging.ILoggerFactory loggerFactory, CancellationToken serverDisconnected)
    {
        _analyticsServer = analyticsServer ?? throw new ArgumentNullException(nameof(analyticsServer));
        _serverDisconnected = serverDisconnected;
        // If the token is already cancelled, Register runs Stop at once, before the loggers are
        // created, so its log lines are skipped.
        _disconnectedSub = _serverDisconnected.Register(Stop);
        
        InitializeLoggers(loggerFactory);
    }

    /// <summary>
    /// Every part of the request must be non-null or ArgumentNullException is thrown. A filter that
    /// IsEmpty reports as requesting nothing is ignored, so it neither starts the loop nor replaces
    /// the running filter.
    /// </summary>
    public void Set(RealtimeAnalyticsFilter filter)
    {
        if (filter == null) throw new ArgumentNullException(nameof(filter));
        var requestChannels = filter.Channels ?? throw new ArgumentNullException(nameof(filter.Channels));
        var serviceEventsFilter = filter.ServiceEventsFilter ?? throw new ArgumentNullException(nameof(filter.ServiceEventsFilter));
        var eventPropertiesFilter = filter.EventPropertiesFilter ?? throw new ArgumentNullException(nameof(filter.EventPropertiesFilter));
        var alarmEventsFilter = filter.AlarmEventsPropertiesFilter ?? throw new ArgumentNullException(nameof(filter.AlarmEventsPropertiesFilter));
        var conditionsEventsFilter = filter.ConditionsEventsFilter ?? throw new ArgumentNullException(nameof(filter.ConditionsEventsFilter));
        var compoundEventsFilter = filter.CompoundEventsFilter ?? throw new ArgumentNullException(nameof(filter.CompoundEventsFilter));

        var eventsStreamFilter = AnalyticsTypesBuilder.ToFilter(
            requestChannels, 
            serviceEventsFilter, 
            eventPropertiesFilter, 
            alarmEventsFilter,
            conditionsEventsFilter,
            compoundEventsFilter);

        if (eventsStreamFilter.IsEmpty())
            return;
        
        Log("Set new filter", ServerMarker, _logger);

        // Only one filter processing (single reader/writer)
        if (_filterProcessingTask == Task.CompletedTask)
            _filterProcessingTask = ApplyFiltersAsync();
        
        // TryWrite only enqueues and the loop applies the filter later; after Stop has completed
        // the channel the write fails and the filter is discarded.
        _streamFilterOperations.Writer.TryWrite(eventsStreamFilter);
    }
    
    /// <summary>
    /// Reruns the stream with the same filter while RunOnceAsync returns false, which happens only
    /// on a read timeout; every other outcome, including cancellation, ends the loop.
    /// </summary>
    private async Task ReceiveEventsAsync(EventsStreamFilter eventsStreamFilter, Microsoft.Extensions.Logging.ILogger logger, CancellationToken cancellationToken)
    {
        while (true)
        {
            Log("Start receive events", ServerMarker, _logger);
            Log(eventsStreamFilter.AsString(), ServerMarker, _logger);
            var runResult = await RunOnceAsync(eventsStreamFilter, logger, cancellationToken).ConfigureAwait(false);
            
            if (runResult)
            {
                Log("End receive events", ServerMarker, _logger);
                break;
            }
            Log("Continue receive events", ServerMarker, _logger);
        }
    }
    
    /// <summary>
    /// A fresh EventStream is created on every attempt. Returns true to stop and false to
    /// reconnect; the filtered IOException cases are tested in order before the general handlers.
    /// </summary>
    private async Task<bool> RunOnceAsync(EventsStreamFilter eventsStreamFilter, Microsoft.Extensions.Logging.ILogger logger, CancellationToken cancellationToken)
    {
        IEventStream eventsStream = new EventStream(_analyticsServer, eventsStreamFilter);

        try
        {
            eventsStream.NewEvent += OnNewEvent;
            eventsStream.BadEvent += OnBadEvent;

            await eventsStream.RunAsync(cancellationToken).ConfigureAwait(false);
            return true;
        }
        catch (IOException ioEx) when (IsReaderInterruptionException(ioEx))
        {
            logger?.Debug(ioEx.Message);
            return true;
        }
        catch (IOException ioEx) when (IsReadTimeoutException(ioEx))
        {
            // A WebException timeout is the one case that leads to a reconnect.
            logger?.Debug(ioEx.Message);
            return false;
        }
        catch (IOException ioEx) when (cancellationToken.IsCancellationRequested)
        {
            logger?.Debug(ioEx.Message);
            return true;
        }
        catch (OperationCanceledException ocEx)
        {
            logger?.Debug(ocEx.Message);
            return true;
        }
        catch (Exception ex)
        {
            logger?.Debug(ex.Message);

            // Unexpected failures are passed to the server and also end receiving without a retry.
            _analyticsServer.OnRealtimeEventSubscriptionFailed(ex);
            
            return true;
        }
        finally
        {
            eventsStream.NewEvent -= OnNewEvent;
            eventsStream.BadEvent -= OnBadEvent;
        }
    }
    
    private static bool IsReadTimeoutException(IOException ex)
    {
        return ex.InnerException is WebException webException && webException.Status == WebExceptionStatus.Timeout;
    }
    
    private static bool IsReaderInterruptionException(IOException ex)
    {
        return ex.InnerException is SocketException { SocketErrorCode: SocketError.Interrupted };
    }

    /// <summary>
    /// Runs on the stream's thread; exceptions are logged rather than thrown back into the stream.
    /// TryWrite also fails once Stop has completed the channel, which logs the same overflow
    /// message.
    /// </summary>
    private void OnNewEvent(object sender, AnalyticsEvent ev)
    {
        try
        {
            Log($"[{DateTime.Now}] {ev.ID} {ev.GetType().Name}", ServerMarker, _eventLogger);
            if (!_eventsChannel.Writer.TryWrite(ev))
                Log($"Event channel overflow! {_analyticsServer.Marker}", ServerMarker, _logger);
        }
        catch (Exception ex)
        {
            Log(ex.ToString(), ServerMarker, _logger);
        }
    }

    public event EventHandler<Exception> OnException;

    /// <summary>
    /// Conversion failures reported by the stream are forwarded to OnException subscribers while
    /// the stream keeps running.
    /// </summary>
    private void OnBadEvent(object sender, Exception ex)
    {
        OnException?.Invoke(this, ex);
    }

    /// <summary>
    /// Sole consumer of the filter channel. Each pass waits for a filter that differs from the
    /// current one, then disposes the current operation, which stops its receive loop and waits for
    /// it, before starting the new one, so at most one stream runs at a time.
    /// </summary>
    private async Task ApplyFiltersAsync()
    {
        Log("Start process filter", ServerMarker, _logger);
        FilterOperation currentFilter = null;
        while (true)
        {
            FilterOperation newFilter;
            try
            {
                newFilter = await GetNextFilterAsync(currentFilter).ConfigureAwait(false);
            }
            finally
            {
                // Placed in finally so the current stream is stopped also when waiting fails, as
                // when the disconnect token cancels WaitToReadAsync.
                if (currentFilter is not null)
                {
                    await currentFilter.DisposeAsync().ConfigureAwait(false);
                }
            }

            currentFilter = newFilter;
            // Null means the filter channel was completed and drained, which ends the loop.
            if (currentFilter == null)
                break;
            Log("New filter", ServerMarker, _logger);
            // Run does not wait; the receive loop continues in the background while the next
            // filter is awaited.
            currentFilter.Run((filter, token) => ReceiveEventsAsync(filter, _logger, token));
            newFilter = null;
        }

        Log("End process filter", ServerMarker, _logger);
    }
    
    /// <summary>
    /// Filters equal to the current one are skipped, so repeating the same Set does not restart the
    /// stream. Cancelling the disconnect token makes WaitToReadAsync throw
    /// OperationCanceledException rather than return false.
    /// </summary>
    private async Task<FilterOperation> GetNextFilterAsync(FilterOperation currentFilter)
    {
        var reader = _streamFilterOperations.Reader;
        while (await reader.WaitToReadAsync(_serverDisconnected).ConfigureAwait(false))
        {
            while (reader.TryRead(out var filter))
            {
                if (currentFilter is not null && currentFilter.IsMatch(filter))
                {
                    Log("FilterEvents is the same", ServerMarker, _logger);
                    continue;
                }

                return new FilterOperation(filter, ServerMarker, _logger);
            }
        }

        Log("No more filters", ServerMarker, _logger);
        return null;
    }

    /// <summary>
    /// Owns one filter, the background receive task started for it and the Lifetime whose token is
    /// passed to that task.
    /// </summary>
    private class FilterOperation
    {
        private TelreRex.UICommon.Lifetime _currentCancellation;
        private Task _receiveEventsTask = Task.CompletedTask;
        
        private Marker ServerMarker { get; }
        private readonly EventsStreamFilter _currentFilter;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        public FilterOperation(EventsStreamFilter filter, Marker serverMarker, Microsoft.Extensions.Logging.ILogger logger)
        {
            ServerMarker = serverMarker;
            _currentFilter = filter ?? throw new ArgumentNullException(nameof(filter));
            _logger = logger;
        }

        /// <summary>
        /// Compares by Newtonsoft JSON serialization, so two separately built filters match when
        /// their serialized forms are equal.
        /// </summary>
        public bool IsMatch(EventsStreamFilter newFilter)
        {
            var jsonForm = Newtonsoft.Json.JsonConvert.SerializeObject(_currentFilter);
            var newForm = Newtonsoft.Json.JsonConvert.SerializeObject(newFilter);
            return jsonForm == newForm;
        }

        /// <summary>
        /// Disposes the Lifetime, then awaits the receive task; its exceptions are logged, not
        /// thrown, and the fields are reset so a second call only awaits a completed task.
        /// </summary>
        public async Task DisposeAsync()
        {
            try
            {
                _currentCancellation?.Dispose();
                await _receiveEventsTask.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log(ex.ToString(), ServerMarker, _logger);
            }
            finally
            {
                _receiveEventsTask = Task.CompletedTask;
                _currentCancellation = null;
            }
        }

        /// <summary>
        /// Starts receiving only when there are channel filters, condition IDs or gesture condition
        /// IDs; a filter that passed IsEmpty only through the parking, alarm or test flags starts
        /// no task.
        /// </summary>
        public void Run(Func<EventsStreamFilter, CancellationToken, Task> taskGenerator)
        {
            if (_currentFilter.ChannelFilters.Count > 0 
                || _currentFilter.ConditionsFilter.ConditionsIds.Count > 0 
                || CompoundEventsFilter())
            {
                _currentCancellation = new TelreRex.UICommon.Lifetime();
                _receiveEventsTask = taskGenerator(_currentFilter, _currentCancellation.Token);
            }
        }

        private bool CompoundEventsFilter()
        {
            return _currentFilter.CompoundEventsFilter.GestureConditionsIds.Count > 0;
        }
    }

    /// <summary>
    /// With no factory, or one already disposed, the loggers stay null and Log skips every message.
    /// </summary>
    private void InitializeLoggers(Microsoft.Extensions.Logging.ILoggerFactory loggerFactory)
    {
        if (loggerFactory is null)
        {
            return;
        }

        try
        {
            _logger = loggerFactory.CreateLogger("EventStreamDebug");
            _eventLogger = loggerFactory.CreateLogger("Events");
        }
        catch (ObjectDisposedException)
        {
        }
    }

    /// <summary>
    /// Prefixes each message with the server host and port.
    /// </summary>
    private static void Log(string message, Marker server, Microsoft.Extensions.Logging.ILogger logger)
    {
        if (logger is null)
        {
            return;
        }
        
        logger.LogInformation($"{server.Host}:{server.Port}: {message}");
    }

    /// <summary>
    /// Can run twice, on disconnect and on Dispose; TryComplete returns false the second time,
    /// which the log records. Completing the events writer lets readers finish once queued events
    /// are drained.
    /// </summary>
    private void Stop()
    {
        _disconnectedSub?.Dispose();
        Log("Closing event channels", ServerMarker, _logger);
        var eventsCompleted = _eventsChannel.Writer.TryComplete();
        var filtersCompleted = _streamFilterOperations.Writer.TryComplete();
        Log($"eventsCompleted = {eventsCompleted}", ServerMarker, _logger);
        Log($"filtersCompleted = {filtersCompleted}", ServerMarker, _logger);
    }

    public void Dispose()
    {
        Log("Event subscription disposed", ServerMarker, _logger);
        Stop();
    }
}
