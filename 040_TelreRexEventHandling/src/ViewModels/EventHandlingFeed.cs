/*
 * Feeds enterprise events from a remote accept service into two view-model lists: the active
 * Events and the HistoryEvents. When the connection comes up, SubscribeAsync creates the accept
 * service and starts a background task. That task writes streamed items into an unbounded channel,
 * and LoadNextEvents also writes older unhandled events into it. A single reader loop, started by
 * InitializeAsync, drains the channel in order: it turns new-event descriptions into view models
 * and applies state notifications that move events between the two lists, with every list change
 * posted to the UI thread. InitializeAsync must run once before use, and Dispose tears down the
 * subscription, closes the channel and writes the settings back to the widget.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;

namespace TelreRex.EventHandling.ViewModels;

public class EventHandlingFeed : NotifyObject, IEventHandlingFeed, IDisposable
{
    #region Properties

    /// <summary>
    /// Stays null until InitializeAsync assigns it, and a non-null value marks the feed as
    /// initialized, so a second InitializeAsync call throws. SaveWidget writes the current sizes
    /// and limits back into it.
    /// </summary>
    public EventHandlingWidget Widget { get; private set; }

    private IUserSettingsStorage SettingsStorage { get; }

    private IEnterpriseClientServiceWrapper EnterpriseService { get; }

    private IAppOptions AppOptions { get; }

    private IBackgroundTaskService BackgroundTaskService { get; }

    private ILoggerFactory LoggerFactory { get; }

    private IEnterpriseEventsFactory EventsFactory { get; }

    private ILogger Logger { get; }
    
    /// <summary>
    /// Active events, newest first and capped at MaxCount. An event stays here while captured, but
    /// ChangeStatusOfEvent moves it into or out of the collection's reserved state.
    /// </summary>
    public EnterpriseEventsListCollectionBase Events { get; }
    
    /// <summary>
    /// Events that an operator has captured or finished, newest first and capped at
    /// MaxHistoryEventCount.
    /// </summary>
    public EnterpriseEventsListCollectionBase HistoryEvents { get; }

    /// <summary>
    /// Null while no subscription exists. SubscribeAsync replaces it and Unsubscribe disposes it
    /// and clears it, so LoadNextEvents and SubscribeAsync check it for null before use.
    /// </summary>
    public IEventAcceptService EventAcceptService
    {
        get => _eventAcceptService;
        set => SetProperty(ref _eventAcceptService, value);
    }

    public int EventImageSize
    {
        get => _eventImageSize;
        set => SetProperty(ref _eventImageSize, value);
    }

    /// <summary>
    /// Read-only view over _errors that shares its sync root. Stream failures replace the whole
    /// list with SetItems, while service error callbacks and failed history loads append to it.
    /// </summary>
    public ReadOnlySyncObservableCollection<string> Errors { get; }

    public bool AcceptServiceAvailable
    {
        get => _acceptServiceAvailable;
        set => SetProperty(ref _acceptServiceAvailable, value);
    }
    
    public int HistoryEventImageSize
    {
        get => _eventHistoryImageSize;
        set => SetProperty(ref _eventHistoryImageSize, value);
    }

    /// <summary>
    /// Also used as the batch size passed to Stream and as the cap LoadNextEvents fills up to. A
    /// change flows through OnPropertyChanged into Events.MaxCount.
    /// </summary>
    public int MaxEventCount
    {
        get => _maxEventCount;
        set => SetProperty(ref _maxEventCount, value);
    }

    public int MaxHistoryEventCount
    {
        get => _maxHistoryEventCount;
        set => SetProperty(ref _maxHistoryEventCount, value);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Several writers (the stream task and LoadNextEvents) feed one reader, ReadEventsAsync.
    /// Turning off synchronous continuations keeps a writer from running the reader's continuation
    /// inline on its own thread.
    /// </summary>
    private readonly Channel<IEventBaseInfo> _events =
        Channel.CreateUnbounded<IEventBaseInfo>(new UnboundedChannelOptions
        {
            AllowSynchronousContinuations = false,
            SingleWriter = false,
            SingleReader = true,
        });

    /// <summary>
    /// Captures the synchronization context current at construction, so the constructor must run on
    /// the UI thread: with no current context, FromCurrentSynchronizationContext throws
    /// InvalidOperationException. Every collection update is started through this factory.
    /// </summary>
    private readonly TaskFactory _uiTaskFactory = new (TaskScheduler.FromCurrentSynchronizationContext());
    /// <summary>
    /// Its token bounds the channel reader loop and the channel writes in LoadNextEvents. It is
    /// disposed only in Dispose.
    /// </summary>
    private readonly Lifetime _channelLifeTime = new ();
    /// <summary>
    /// Its token is passed to each UI-thread collection update. It is disposed only in Dispose.
    /// </summary>
    private readonly Lifetime _commandLifeTime = new();
    /// <summary>
    /// Not readonly, because Unsubscribe disposes the current instance and SubscribeAsync creates a
    /// fresh one. Its token is shared by service creation, the time-offset query, the stream and
    /// the history requests.
    /// </summary>
    private Lifetime _streamLifeTime = new();
    private readonly AdvancedObservableCollection<string> _errors;

    private IEventAcceptService _eventAcceptService;
    /// <summary>
    /// These defaults apply until InitializeAsync copies the widget's values over them.
    /// </summary>
    private int _eventImageSize = 200;
    private int _eventHistoryImageSize = 200;
    private int _maxEventCount = 50;
    private int _maxHistoryEventCount = 50;
    private bool _acceptServiceAvailable;
    /// <summary>
    /// Difference between server and local time, fetched on each subscribe. LoadNextEvents adds it
    /// to the local clock when no events are shown.
    /// </summary>
    private TimeSpan _serverTimeOffset = TimeSpan.Zero;

    #endregion

    #region Constructors

    public EventHandlingFeed(IUserSettingsStorage settingsStorage,
                             IEnterpriseClientServiceWrapper enterpriseService,
                             IEnterpriseEventsFactory eventsFactory,
                             IAppOptions appOptions,
                             IBackgroundTaskService backgroundTaskService,
                             ILoggerFactory loggerFactory)
    {
        SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        EnterpriseService = enterpriseService ?? throw new ArgumentNullException(nameof(enterpriseService));
        EventsFactory = eventsFactory ?? throw new ArgumentNullException(nameof(eventsFactory));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
        BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
        LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        
        // Must exist before the Errors wrapper below, which shares its sync root.
        _errors = new AdvancedObservableCollection<string>();
        Errors = new ReadOnlySyncObservableCollection<string>(_errors, _errors.SyncRoot);

        // MaxEventCount still holds its field default (50) here. The widget's value reaches the
        // collection later, through OnPropertyChanged, once InitializeAsync sets the property.
        Events = new EnterpriseEventsCollection
        {
            MaxCount = MaxEventCount,
            ListSortDirection = ListSortDirection.Descending
        };

        HistoryEvents = new EnterpriseHistoryEventsCollection
        {
            MaxCount = MaxHistoryEventCount,
            ListSortDirection = ListSortDirection.Descending
        };
        
        // Uses the class name as the log category.
        Logger = LoggerFactory.CreateLogger(nameof(EventHandlingFeed));
    }

    #endregion

    #region Methods

    #region Stream

    /// <summary>
    /// async void because it is an event handler: a connect starts a subscription, and a disconnect
    /// tears it down. SubscribeAsync catches exceptions from its own body.
    /// </summary>
    private async void EnterpriseServiceOnIsConnectedChangedAsync(IEnterpriseConnectionWatcher watcher, bool isConnected)
    {
        if (isConnected)
        {
            await SubscribeAsync();
        }
        else
        {
            Unsubscribe();
        }
    }
    
    private async Task SubscribeAsync()
    {
        try
        {
            // Re-subscribing while a service exists first disposes the old lifetime and service,
            // so two streams never share this feed.
            if (EventAcceptService != null)
            {
                Unsubscribe();
            }

            // A new lifetime is needed because Unsubscribe disposed the previous one.
            _streamLifeTime = new Lifetime();

            // The service may come back null, and the else branch then reports it as unavailable.
            // Errors raised later by the service are appended to _errors through the callback.
            EventAcceptService = await EnterpriseService.TryCreateEventAcceptService(
                EventAcceptServiceOnError,
                _streamLifeTime.Token);

            if (EventAcceptService != null)
            {
                // Fetched before the stream starts, so LoadNextEvents has a server-aligned clock
                // once a service exists.
                _serverTimeOffset = await EnterpriseService.TryGetTimeOffset(_streamLifeTime.Token);
                
                // Runs the stream enumeration on the thread pool, so the caller does not wait for
                // the stream to end.
                var streamTask = Task.Run(async () =>
                        await LoadAndRefreshStreamAsync(_streamLifeTime.Token));
                TaskWatcher.Watch(streamTask,
                    "Error executing event receiving task");

                // AcceptServiceAvailable turns true only a second after the stream task starts, and only
                // if the service and its stream are still alive then, giving the first batch time to
                // arrive before the UI treats the service as ready.
                await Task.Delay(1000);

                // A disconnect during the delay nulls the service, and a failed or finished stream
                // completes the task. In either case the flag stays false.
                if (EventAcceptService != null && !streamTask.IsCompleted)
                {
                    AcceptServiceAvailable = true;
                }
            }
            else
            {
                AcceptServiceAvailable = false;
            }
        }
        catch (Exception err)
        {
            // Any failure while subscribing is logged and replaces the error list with this single
            // message.
            Logger.Log(LogLevel.Error, err.Message);
            AcceptServiceAvailable = false;
            _errors.SetItems(new[] { err.Message });
        }
    }

    /// <summary>
    /// Producer side of the channel: each item the service streams, up to MaxEventCount per batch
    /// as passed to Stream, is written to the channel in arrival order. Writing to a completed
    /// channel throws ChannelClosedException, which lands in the general catch.
    /// </summary>
    private async Task LoadAndRefreshStreamAsync(CancellationToken cancellationToken)
    {
        try
        {
            await foreach (var newEvent in EventAcceptService
                               .Stream(MaxEventCount, cancellationToken))
            {
                await _events.Writer.WriteAsync(newEvent, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation only replaces the error list. Unlike the general catch, it leaves
            // AcceptServiceAvailable unchanged.
            _errors.SetItems(new[] { "Streaming cancelled." });
        }
        catch (Exception err)
        {
            AcceptServiceAvailable = false;
            Logger.Log(LogLevel.Error, err.Message);
            _errors.SetItems(new[] { $"Streaming error: {err.Message}" });
        }
    }
    
    /// <summary>
    /// Disposes the lifetime before the service, then nulls the service so later null checks see no
    /// subscription, and clears errors from the previous session.
    /// </summary>
    private void Unsubscribe()
    {
        _streamLifeTime.Dispose();
        EventAcceptService?.Dispose();
        EventAcceptService = null;
        AcceptServiceAvailable = false;
        _errors.Clear();
    }
    
    private void EventAcceptServiceOnError(string message)
    {
        // Appends rather than replaces, so several service errors can accumulate until the next
        // Unsubscribe or SetItems.
        _errors.Add(message);
    }
    
    #endregion

    #region Methods which change state of event, add or remove event from collection

    /// <summary>
    /// Moves an event between lists after its state changed. For example, Handled removes it from
    /// Events and adds it to HistoryEvents, while Captured adds it to HistoryEvents and leaves it
    /// in Events. Undefined, Released and PushedOut remove it from HistoryEvents, and Processing or
    /// Escalated move nothing.
    /// </summary>
    private void OnStateChanged(EnterpriseEventViewModel ev, StateOfAcceptEvent state)
    {
        switch (state)
        {
            case StateOfAcceptEvent.Undefined:
                RemoveEvent(HistoryEvents, ev, _commandLifeTime.Token);
                break;
            case StateOfAcceptEvent.Captured:
                AddEvent(HistoryEvents, ev, _commandLifeTime.Token);
                break;
            case StateOfAcceptEvent.MarkedAsDouble or StateOfAcceptEvent.MarkedAsFalse or StateOfAcceptEvent.Handled:
                RemoveEvent(Events, ev, _commandLifeTime.Token);
                AddEvent(HistoryEvents, ev, _commandLifeTime.Token);
                break;
            case StateOfAcceptEvent.Released:
                RemoveEvent(HistoryEvents, ev, _commandLifeTime.Token);
                break;
            case StateOfAcceptEvent.Processing or StateOfAcceptEvent.Escalated:
                break;
            case StateOfAcceptEvent.PushedOut:
                RemoveEvent(HistoryEvents, ev, _commandLifeTime.Token);
                break;
        }
    }

    private void AddEvent(EnterpriseEventsListCollectionBase collection, EnterpriseEventViewModel ev, CancellationToken cancellationToken)
    {
        try
        {
            // The returned task is not awaited, so the catch blocks here see only errors raised
            // while scheduling. An exception inside the queued action stays in that task.
            _uiTaskFactory.StartNew(() => collection.AddEventSeverity(ev), cancellationToken);
        }
        catch (OperationCanceledException)
        {
            //ignore
        }
        catch (Exception err)
        {
            Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.Message}");
        }
    }

    private void RemoveEvent(EnterpriseEventsListCollectionBase collection, EnterpriseEventViewModel ev, CancellationToken cancellationToken)
    {
        try
        {
            // Scheduled like AddEvent and not awaited either, so a remove and a later add for the
            // same event are queued in call order.
            _uiTaskFactory.StartNew(() => collection.RemoveEvent(ev), cancellationToken);
        }
        catch (OperationCanceledException)
        {
            //ignore
        }
        catch (Exception err)
        {
            Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.Message}");
        }
    }

    private void ChangeStatusOfEvent(EnterpriseEventViewModel ev, StateOfAcceptEvent state, string operatorName, CancellationToken cancellationToken)
    {
        try
        {
            // The view model's state changes on the calling thread, the reader loop, before the
            // UI-side reservation and list moves are queued.
            ev.ChangeState(state, operatorName);

            _uiTaskFactory.StartNew(() =>
            {
                // Released takes the event out of reserve, and Undefined or Captured put it into
                // reserve. Any other state leaves the reservation as it is.
                if (state == StateOfAcceptEvent.Released)
                {
                    Events.FromReserved(ev);
                }
                    
                if (state is StateOfAcceptEvent.Undefined or StateOfAcceptEvent.Captured)
                {
                    Events.ToReserved(ev);
                }
            }, cancellationToken);

            OnStateChanged(ev, state);
        }
        catch (OperationCanceledException)
        {
            //ignore
        }
        catch (Exception err)
        {
            Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.Message}");
        }
    }
    
    #endregion

    private async Task ReadEventsAsync(CancellationToken cancellationToken)
    {
        // Handles one item at a time and awaits each, so a notification is applied only after its
        // event's description has been added. A per-item failure is logged and the loop continues.
        // The loop ends when Dispose completes the channel or the token is cancelled.
        await foreach (var eventObject in _events.Reader.ReadAllAsync(cancellationToken))
        {
            try
            {
                await AddEventAsync(eventObject, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                //ignore
            }
            catch (Exception err)
            {
                Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.Message}");
            }
        }
    }

    private async Task AddEventAsync(IEventBaseInfo newEventObject, CancellationToken cancellationToken)
    {
        try
        {
            // The add is awaited, so later notifications for the same Id find the event when they
            // look it up.
            if (newEventObject is NewEventDescription newEvent)
            {
                var ev = await EventsFactory.CreateEventAsync(newEvent, cancellationToken);

                await _uiTaskFactory.StartNew(() => Events.AddEventSeverity(ev), _commandLifeTime.Token);

                return;
            }

            // Any other IEventBaseInfo type is ignored.
            if (newEventObject is not EventNotification newNotification)
            {
                return;
            }
            
            // Lookup searches Events only. An event that is in HistoryEvents alone is not found
            // here.
            EnterpriseEventViewModel firstEvent = Events.GetEventByPredicate(x => x.Id == newNotification.Id);

            if (firstEvent == null)
            {
                // A release for an event that is not shown rebuilds a description from the
                // notification fields, so the released event reappears in Events. Notifications of
                // any other kind for unknown ids are dropped at the next null check.
                if (newNotification is ReleasedEventNotification newReleasedEvent)
                {
                    var newDescription = new NewEventDescription(newNotification.Id,
                                                                 newNotification.TimeStamp,
                                                                 newReleasedEvent.Source,
                                                                 newReleasedEvent.EventId,
                                                                 newReleasedEvent.EventKind,
                                                                 newReleasedEvent.Trigger,
                                                                 newReleasedEvent.Severity,
                                                                 newReleasedEvent.EscalateTime,
                                                                 newReleasedEvent.ToDoListId);

                    var evReleased = await EventsFactory.CreateEventAsync(newDescription, cancellationToken);

                    await _uiTaskFactory.StartNew(() => Events.AddEventSeverity(evReleased), _commandLifeTime.Token);
                }

                firstEvent = Events.GetEventByPredicate(x => x.Id == newNotification.Id);
            }

            if (firstEvent == null)
            {
                return;
            }
            
            // The notification is recorded in the event's history on the UI thread before any
            // state change is applied.
            await _uiTaskFactory.StartNew(() => firstEvent.SetHistory(newNotification), _commandLifeTime.Token);
            
            if (newEventObject is EventMarkedAsFalseNotification markedAsFalse)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.MarkedAsFalse,
                    markedAsFalse.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }

            if (newEventObject is EventMarkedAsDoubleNotification markedAsDouble)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.MarkedAsDouble,
                    markedAsDouble.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }
            
            if (newEventObject is CapturedEventNotification captured)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.Captured,
                    captured.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }

            if (newEventObject is ReleasedEventNotification released)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.Released,
                    released.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }
            
            if (newEventObject is ProcessingEventNotification proc)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.Processing,
                    proc.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }
            
            if (newEventObject is HandledEventNotification handled)
            {
                ChangeStatusOfEvent(
                    firstEvent,
                    StateOfAcceptEvent.Handled,
                    handled.Operator.UserName.ToString(),
                    cancellationToken);
                
                return;
            }
            
            // Escalation is only recorded in the history above and does not change the state.
            if (newEventObject is EscalatedEventNotification)
            {
                return;
            }
            
            if (newEventObject is ExpiredEventNotification)
            {
                // Expiry is treated as a release with no operator name.
                ChangeStatusOfEvent(firstEvent, StateOfAcceptEvent.Released, string.Empty, cancellationToken);

                return;
            }

            if (newEventObject is PushedOutEventNotification pushedOut)
            {
                // Looks the event up again by the notification's Id. It is then removed from
                // Events without going through ChangeStatusOfEvent, so neither its state nor
                // HistoryEvents is touched here.
                firstEvent = Events.GetEventByPredicate(x => x.Id == pushedOut.Id);

                if (firstEvent == null)
                {
                    return;
                }

                await _uiTaskFactory.StartNew(() => Events.RemoveAndClear(firstEvent), _commandLifeTime.Token);
            }
        }
        catch (OperationCanceledException)
        {
            //ignore
        }
        catch (Exception err)
        {
            // Logs the stack trace and inner exception as well as the message.
            Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.StackTrace} Message={err.Message} InnerException = {err.InnerException}");
        }
    }

    public async Task InitializeAsync(EventHandlingWidget widget)
    {
        if (Widget != null)
        {
            throw new InvalidOperationException("Element feed is already initialized!");
        }

        // Widget values are copied before the event handlers are attached. Each assignment goes
        // through OnPropertyChanged, so the collection limits already match the widget.
        Widget = widget ?? throw new ArgumentNullException(nameof(widget));

        MaxEventCount = Widget.MaxEventCount;
        MaxHistoryEventCount = Widget.MaxHistoryCount;
        EventImageSize = Widget.EventImageSize;
        HistoryEventImageSize = Widget.HistoryEventImageSize;

        EnterpriseService.IsConnectedChanged += EnterpriseServiceOnIsConnectedChangedAsync;
        SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
        
        // The reader is started before any subscription, so the channel is drained from its first
        // item.
        TaskWatcher.Watch(Task.Run(async () => await ReadEventsAsync(_channelLifeTime.Token)), "Whoops!");

        // Subscribes now only if already connected. Otherwise the IsConnectedChanged handler does
        // it when the connection comes up.
        if (EnterpriseService.IsConnected)
        {
            await SubscribeAsync().ConfigureAwait(false);
        }
    }

    //Call only from UI
    public void SaveEvent(EnterpriseEventViewModel ev)
    {
        // Creates a new saver for each call.
        var saver = GetEventSaver();
        saver.SaveEvent(ev);
    }

    private AnalyticsEventSaver GetEventSaver()
    {
        return new AnalyticsEventSaver(AppOptions, BackgroundTaskService);
    }
    
    // call only from UI
    public void LoadNextEvents()
    {
        // count for load
        int countToArrive = MaxEventCount - Events.Count;

        // request time from last event 
        var lastEvent = Events.MinBy(x=>x.Timestamp);

        // Without shown events, the request time is the server's current time. Otherwise it is the
        // oldest shown timestamp, with Kind cleared in both cases. For example, with MaxEventCount
        // 50 and 42 events shown, 8 events are requested, anchored at the oldest of the 42.
        DateTime findRequestTime = DateTime.SpecifyKind(DateTime.Now.Add(_serverTimeOffset), DateTimeKind.Unspecified);
        if (lastEvent != null)
            findRequestTime = DateTime.SpecifyKind(lastEvent.Timestamp, DateTimeKind.Unspecified);

        // Checked after the values are computed, so with no service nothing is requested.
        if (EventAcceptService == null) return;

        // start async load 
        Task.Run(async () =>
            {
                try
                {
                    // The request uses the stream lifetime's token, while the channel writes below
                    // use the channel lifetime's token.
                    var responseResult = await EventAcceptService.GetUnhandledEvents(
                        findRequestTime,
                        countToArrive,
                        _streamLifeTime.Token);

                    // Exactly one of the two outputs is used: events when newEvents is not null,
                    // otherwise the error messages, which are appended to the error list.
                    responseResult
                        .TryGetResult(out IReadOnlyList<EventFullDescription> newEvents,
                                      out IReadOnlyList<string> errors);

                    if (newEvents != null)
                    {
                        foreach (var newEvent in newEvents)
                        {
                            // Each description is written before its own notifications, and
                            // AddEventAsync relies on this order to find the event when it applies
                            // them.
                            await _events.Writer.WriteAsync(newEvent.NewEventDescription, _channelLifeTime.Token);
                            foreach (var newNotifications in newEvent.Notifications)
                                await _events.Writer.WriteAsync(newNotifications, _channelLifeTime.Token);
                        }
                    }
                    else
                    {
                        _errors.AddItems(errors);
                    }
                }
                catch (OperationCanceledException)
                {
                    //ignore
                }
                catch (Exception err)
                {
                    Logger.Log(LogLevel.Error, $"[{DateTime.Now}] {err.Message}");
                }
            }
        );
    }
    
    protected override void OnPropertyChanged(string propertyName)
    {
        // The base notification is raised first. The cases below then keep each collection's limit
        // equal to its property and trim any items beyond it.
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(MaxEventCount):
                Events.MaxCount = MaxEventCount;
                Events.RemoveExcess();
                break;
            case nameof(MaxHistoryEventCount):
                HistoryEvents.MaxCount = MaxHistoryEventCount;
                HistoryEvents.RemoveExcess();
                break;
        }
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Copies the current values into the widget just before the settings storage saves, so the
    /// saved settings include them.
    /// </summary>
    private void SettingsStorage_BeforeSave(object sender, EventArgs e)
    {
        SaveWidget();
    }
    
    private void SaveWidget()
    {
        // Reverse of the copy in InitializeAsync.
        Widget.EventImageSize = EventImageSize;
        Widget.HistoryEventImageSize = HistoryEventImageSize;
        Widget.MaxEventCount = MaxEventCount;
        Widget.MaxHistoryCount = MaxHistoryEventCount;
    }

    public void Dispose()
    {
        // Teardown order: end the subscription, empty both lists, dispose the lifetimes, complete
        // the channel so the reader loop ends, write the settings back, and detach the handlers
        // InitializeAsync attached.
        Unsubscribe();
        Events.ClearEvents();
        HistoryEvents.ClearEvents();

        _channelLifeTime?.Dispose();
        _commandLifeTime?.Dispose();
        _events.Writer.TryComplete();

        SaveWidget();

        EnterpriseService.IsConnectedChanged -= EnterpriseServiceOnIsConnectedChangedAsync;
        SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
    }

    #endregion
}
