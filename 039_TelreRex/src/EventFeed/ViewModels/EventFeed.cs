/*
 * View model for a live analytics event feed. The constructor subscribes to an event source built
 * from the channel provider. OnNewEvent queues analytics events on an unbounded channel, and a
 * background loop turns each into a view model and passes it to AddEvent, which filters it and
 * updates Events on the UI scheduler. Tracked channels, types and conditions live in the channel
 * provider: every add or remove recomputes IsSetup, and change notifications recompute
 * CanAddAnalytics and IsAnyAnalyticsConnected. Initialize must run once with a widget before
 * events arrive, and state returns to that widget on BeforeSave and in Dispose.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Channels;
using Catel.Collections;
using Catel.Data;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels;

public class EventFeed : NotifyObject, IEventFeed
{
	private int _eventImageSize = 200;

	private int _maxEventCount = 50;

	private int _maxFaceTrackCount = 5;

	private bool _isAutoAnimating;

	private bool _isSetup;

	private bool _needShowAlert;

	private bool _isClassConfidenceShown;

	private bool _isAnyAnalyticsConnected;

	private bool _isCanAddAnalytics;

	private bool _isListViewMode;

	public int EventImageSize
	{
		get => _eventImageSize;
		set => SetProperty(ref _eventImageSize, value);
	}

	public int MaxEventCount
	{
		get => _maxEventCount;
		set => SetProperty(ref _maxEventCount, value);
	}

	public int MaxFaceTrackCount
	{
		get => _maxFaceTrackCount;
		set => SetProperty(ref _maxFaceTrackCount, value);
	}

	public bool IsAutoAnimating
	{
		get => _isAutoAnimating;
		set => SetProperty(ref _isAutoAnimating, value);
	}

	public bool IsClassConfidenceShown
	{
		get => _isClassConfidenceShown;
		set => SetProperty(ref _isClassConfidenceShown, value);
	}

	public bool IsSetup
	{
		get => _isSetup;
		private set => SetProperty(ref _isSetup, value);
	}

	public bool IsAnyAnalyticsConnected
	{
		get => _isAnyAnalyticsConnected;
		private set => SetProperty(ref _isAnyAnalyticsConnected, value);
	}

	public bool CanAddAnalytics
	{
		get => _isCanAddAnalytics;
		private set => SetProperty(ref _isCanAddAnalytics, value);
	}

	public bool NeedShowAlert
	{
		get => _needShowAlert;
		set => SetProperty(ref _needShowAlert, value);
	}

	public bool IsListViewMode
	{
		get => _isListViewMode;
		set => SetProperty(ref _isListViewMode, value);
	}

	public IElementFilter RealtimeFilter { get; } = new BlockEventFilter();

	private IAppOptions AppOptions { get; }

	private IEventSubscription EventSubscription { get; }

	private IAnalyticsEventSource EventSource { get; }

	private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }

	private IAnalyticsChannelProvider AnalyticsChannelProvider { get; }

	private IAnalyticsLinkService AnalyticsLinkService { get; }

	private IUserSettingsStorage SettingsStorage { get; }

	private IBackgroundTaskService BackgroundTaskService { get; }

	private IScheduleOptions ScheduleOptions { get; }

	/// <summary>
	/// Assigned only by Initialize, and a second Initialize throws, so it is set at most once.
	/// </summary>
	public IFeedWidget Widget { get; private set; }

	/// <summary>
	/// Created by the widget in Initialize. OnPropertyChanged keeps its MaxCount in step with
	/// MaxEventCount.
	/// </summary>
	public EventsCollection Events { get; set; }

	public ReadOnlyObservableCollection<TrackedAnalyticsChannel> Channels => AnalyticsChannelProvider.AnalyticsChannels;

	public ReadOnlyObservableCollection<Type> EventTypes => AnalyticsChannelProvider.EventTypes;

	public ReadOnlyObservableCollection<Type> ObjectTypes => AnalyticsChannelProvider.ObjectTypes;

	public ReadOnlyObservableCollection<TrackedAnalyticsCondition> AnalyticsConditions =>
		AnalyticsChannelProvider.AnalyticsConditions;

	/// <summary>
	/// Empty until TrackAnalyticsConnection is called. While empty, ExistAnalytics is false and
	/// every Intersect against it finds nothing.
	/// </summary>
	private IReadOnlyList<AnalyticsModule> AnalyticsModules { get; set; } = [];

	/// <summary>
	/// Captures the synchronization context current at construction, so the constructor must run on
	/// a thread that has one, normally the UI thread. FromCurrentSynchronizationContext throws
	/// otherwise.
	/// </summary>
	private readonly TaskFactory _uiTaskFactory = new(TaskScheduler.FromCurrentSynchronizationContext());

	private readonly Lifetime _lifeTime = new();

	/// <summary>
	/// Decouples the event-source callback from async view-model creation. OnNewEvent is the only
	/// writer and ReadEventsAsync the only reader. With synchronous continuations off, the reader
	/// never resumes inline on the writer's thread. After Complete in Dispose, TryWrite returns
	/// false and new events are dropped.
	/// </summary>
	private readonly Channel<AnalyticsEvent> _analytics = Channel.CreateUnbounded<AnalyticsEvent>(
		 new UnboundedChannelOptions
		 {
			 AllowSynchronousContinuations = false, SingleWriter = true, SingleReader = true
		 });

	/// <summary>
	/// Watches Channels for both collection changes and property changes of the items.
	/// </summary>
	private ChangeNotificationWrapper ChangeChannelNotificationWrapper { get; }

	/// <summary>
	/// Watches conditions for collection changes only.
	/// </summary>
	private ChangeNotificationWrapper ChangeConditionsNotificationWrapper { get; }

	/// <summary>
	/// InitializeTypes routes object types through here too, with the same RealtimeLive source.
	/// </summary>
	public void AddEventType(Type eventType)
	{
		AnalyticsChannelProvider.Track(eventType, SourceTypeAnalytics.RealtimeLive);
		UpdateIsSetup();
	}

	public void RemoveEventType(Type eventType)
	{
		AnalyticsChannelProvider.Untrack(eventType, SourceTypeAnalytics.RealtimeLive);
		UpdateIsSetup();
	}

	private void ChangeChannelNotificationWrapperCollectionItemPropertyChanged(object? sender,
																																						 PropertyChangedEventArgs e)
	{
		// Only a change to a channel's Modules can alter the analytics state, so other property
		// changes are ignored.
		if (e.PropertyName == nameof(TrackedAnalyticsChannel.Modules))
		{
			CheckAnalyticsState();
		}
	}

	private void ChangeChannelNotificationWrapperCollectionChanged(object? sender,
																																 NotifyCollectionChangedEventArgs e)
	{
		CheckAnalyticsState();
	}

	private void AnalyticsLinkService_IsAnalyzingChanged(object? sender, Marker e)
	{
		CheckAnalyticsState();
	}

	private void Conditions_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		CheckAnalyticsState();
	}

	public void TrackAnalyticsConnection(params AnalyticsModule[] analyticsModules)
	{
		// Replaces the whole module set. Calling with no arguments gives an empty array, which
		// makes CanAddAnalytics false.
		AnalyticsModules = analyticsModules ?? throw new ArgumentNullException(nameof(analyticsModules));

		CheckAnalyticsState();
	}

	private void CheckAnalyticsState()
	{
		CanAddAnalytics = ExistAnalytics();
		IsAnyAnalyticsConnected = CheckAnalytics();
	}

	private bool ExistAnalytics()
	{
		return AnalyticsModules.Any(CanAddAnalyticsChannelsByType);
	}

	private bool CheckAnalytics()
	{
		// A null Modules counts as empty. The check is true when any tracked channel lists a
		// module that is also in AnalyticsModules.
		bool isSetupAnyAny =
			 Channels.SelectMany(x => x.Modules ?? Array.Empty<AnalyticsModule>()).Intersect(AnalyticsModules).Any();

		// Covers tracked channels that are themselves analyzers, counting only enabled ones that
		// can handle realtime video.
		bool isAnyAnalyzer =
			 Channels.Select(x => x.Channel).OfType<IAnalyzer>().Where(x => x.IsEnabled).Any(x => x.CanRealtimeVideo);

		bool isOneConditions = AnalyticsConditions.Any();

		// The non-short-circuit | evaluates all three checks, but the result is the same as with
		// ||.
		return isSetupAnyAny | isAnyAnalyzer | isOneConditions;
	}

	public bool ChannelHasAnalytics(IServerChannel channel)
	{
		if (channel is null)
		{
			return false;
		}

		// Example: a tracked channel with modules {A, B} and AnalyticsModules {B} gives true. An
		// untracked channel gives false.
		return Channels.Where(x => x.Channel == channel)
			.SelectMany(x => x.Modules ?? Array.Empty<AnalyticsModule>())
			.Intersect(AnalyticsModules).Any();
	}

	public bool ChannelIsSetup(IServerChannel? channel)
	{
		// Matches on the Channel reference, so a null argument matches only an entry whose Channel
		// is null.
		return Channels.Any(x => x.Channel == channel);
	}

	public void Initialize(IFeedWidget widget)
	{
		if (Widget is not null)
		{
			throw new InvalidOperationException("Element feed is already initialized!");
		}

		Widget = widget ?? throw new ArgumentNullException(nameof(widget));

		// Events must exist before the setters below run, because a change to MaxEventCount
		// triggers OnPropertyChanged, which uses Events.
		Events = Widget.CreateEventsCollection(Widget.MaxEventCount);

		MaxEventCount = Widget.MaxEventCount;
		EventImageSize = Widget.EventImageSize;
		MaxFaceTrackCount = Widget.MaxFaceTrackCount;
		IsAutoAnimating = Widget.IsAutoAnimating;
		IsClassConfidenceShown = Widget.IsClassConfidenceShown;
		NeedShowAlert = Widget.NeedShowAlert;
		IsListViewMode = Widget.IsListViewMode;

		// Types are restored first, then channels and conditions. Each goes through the provider
		// and updates IsSetup.
		InitializeEvents(Widget.EventTypes);

		InitializeObjects(Widget.ObjectTypes);

		InitializeChannels(Widget.Channels);

		InitializeConditions(Widget.Conditions);

		// The widget gets the current feed state just before settings are persisted.
		SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
	}

	private void InitializeObjects(IReadOnlyList<Type>? eventTypes)
	{
		// A null object list means all feed object types. InitializeEvents treats a null list as
		// no types.
		InitializeTypes(eventTypes ?? EventFeedHelper.GetAllObjectTypesForEventFeed());
	}

	private void InitializeEvents(IReadOnlyList<Type>? eventTypes)
	{
		InitializeTypes(eventTypes);
	}

	private bool ContainsAnalyticChannel(IServerChannel? channel, AnalyticsModule module)
	{
		// A null channel has no analyzers. Otherwise the check is true when any analyzer linked to
		// the channel runs the module.
		var analyzers = channel is null ? Array.Empty<IServerChannel>() : AnalyticsLinkService.GetAnalyzers(channel);

		return analyzers.OfType<IAnalyzer>().Any(c => c.Modules.Contains(module));
	}

	/// <summary>
	/// Adds each analyzable channel the user may add that is not already tracked and has an
	/// analyzer running any of the given modules. A channel that matches several modules is added
	/// only once, and CanAddChannel is evaluated before any of them is added.
	/// </summary>
	public void AddAnalyticsChannelsByType(params AnalyticsModule[] analyticsModules)
	{
		foreach (var ch in
						 (from c in
							 from ch in AnalyticsLinkService.GetAllAnalyzableChannel()
										 .Where(CanAddChannel)
							 from m in analyticsModules
							 select new { ch, m }
						 where ContainsAnalyticChannel(c.ch, c.m)
						 select c.ch).Distinct())
		{
			AddChannel(ch);
		}
	}

	public bool CanAddAnalyticsChannelsByType(AnalyticsModule module)
	{
		// Unlike CanAddChannel, this does not skip channels already tracked, so it stays true
		// after every matching channel has been added.
		return AnalyticsLinkService.GetAllAnalyzableChannel()
														.Where(x => ServerChannelHelper.CanAddChannelInUserListNoAdam(x))
														.Any(x => ContainsAnalyticChannel(x, module));
	}

	public void AddAllAnalyticsChannels()
	{
		// Adds every addable analyzable channel, whatever modules its analyzers run.
		foreach (var ch in AnalyticsLinkService.GetAllAnalyzableChannel().Where(CanAddChannel))
		{
			AddChannel(ch);
		}
	}

	private bool CanAddChannel(IServerChannel? channel)
	{
		if (channel is null)
		{
			return false;
		}

		if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
		{
			return false;
		}

		// Duplicates are detected by Marker, not by reference. With nothing tracked, All returns
		// true.
		return Channels.All(c => c.Marker != channel.Marker);
	}

	private void InitializeTypes(IReadOnlyList<Type>? eventTypes)
	{
		foreach (var eventType in eventTypes ?? Array.Empty<Type>())
		{
			AddEventType(eventType);
		}
	}

	private void InitializeChannels(IReadOnlyList<TrackedAnalyticsChannel>? channels)
	{
		if (channels is null)
		{
			return;
		}

		foreach (var ch in channels)
		{
			// Only Marker and Name of the saved entry go to the provider.
			AnalyticsChannelProvider.Track(ch.Marker, ch.Name);

			UpdateIsSetup();
		}
	}

	private void InitializeConditions(IReadOnlyList<TrackedAnalyticsCondition>? conditions)
	{
		if (conditions is null)
		{
			return;
		}

		foreach (var cond in conditions)
		{
			AnalyticsChannelProvider.TrackCondition(cond);

			UpdateIsSetup();
		}
	}

	private void SettingsStorage_BeforeSave(object? sender, EventArgs args)
	{
		SaveWidget();
	}

	/// <summary>
	/// Mirror of Initialize: writes collections and settings back into the widget. It is also
	/// called from Dispose.
	/// </summary>
	private void SaveWidget()
	{
		Widget.SetChannels(Channels);
		Widget.SetEventTypes(AnalyticsChannelProvider.EventTypes);
		Widget.SetObjectTypes(AnalyticsChannelProvider.ObjectTypes);
		Widget.SetConditions(AnalyticsConditions);

		Widget.MaxEventCount = MaxEventCount;
		Widget.EventImageSize = EventImageSize;
		Widget.MaxFaceTrackCount = MaxFaceTrackCount;
		Widget.IsAutoAnimating = IsAutoAnimating;
		Widget.IsClassConfidenceShown = IsClassConfidenceShown;
		Widget.NeedShowAlert = NeedShowAlert;
		Widget.IsListViewMode = IsListViewMode;
	}

	public void AddChannel(IServerChannel channel)
	{
		AnalyticsChannelProvider.Track(channel.Marker, channel.Name);

		UpdateIsSetup();
	}

	public void RemoveChannel(Marker marker)
	{
		AnalyticsChannelProvider.Untrack(marker);

		UpdateIsSetup();
	}

	public void AddCondition(TrackedAnalyticsCondition condition)
	{
		AnalyticsChannelProvider.TrackCondition(condition);

		UpdateIsSetup();
	}

	public void RemoveCondition(TrackedAnalyticsCondition condition)
	{
		AnalyticsChannelProvider.UntrackCondition(condition);

		UpdateIsSetup();
	}

	public void RemoveAllConditions()
	{
		AnalyticsChannelProvider.UntrackAllConditions();

		UpdateIsSetup();
	}

	private void UpdateIsSetup()
	{
		// Event types alone do not count. Example: with no channels and one condition, IsSetup is
		// still true.
		IsSetup = AnalyticsChannelProvider.AnalyticsChannels.Count > 0 ||
							AnalyticsChannelProvider.AnalyticsConditions.Count > 0;
	}

	private async Task ReadEventsAsync()
	{
		// WaitToReadAsync returns false only once the writer is completed and the queue is
		// drained, which ends the loop. ConfigureAwait(false) keeps the work on the thread pool.
		while (await _analytics.Reader.WaitToReadAsync().ConfigureAwait(false))
		{
			// Drains every queued event before waiting again.
			while (_analytics.Reader.TryRead(out var analyticsEvent))
			{
				try
				{
					// The lifetime token cancels pending view-model creation during Dispose.
					// Exceptions are caught per event, so one failed event does not stop the loop.
					var viewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(analyticsEvent,
							EventContext.Realtime, _lifeTime.Token)
						.ConfigureAwait(false);

					AddEvent(viewModel);
				}
				catch (OperationCanceledException)
				{
				}
				catch (Exception)
				{
				}
			}
		}
	}

	private bool IsEventActive(string scheduleId, AnalyticsEvent analyticsEvent)
	{
		// The event is active when any time profile of the widget's schedule is active at the
		// event's timestamp.
		return ScheduleOptions.FindSchedule(scheduleId).TimeProfiles.IsAnyOfProfilesActive(analyticsEvent.Timestamp);
	}

	private void OnNewEvent(object? sender, MarkerEvent ev)
	{
		// Marker events that are not analytics events are dropped.
		if (ev is not AnalyticsEvent analyticsEvent)
		{
			return;
		}

		_analytics.Writer.TryWrite(analyticsEvent);
	}

	public void AddEvent(AnalyticsEventViewModel ev)
	{
		try
		{
			// Events the widget rejects, or events outside its schedule, never reach the UI.
			if (!Widget.CanAddEvent(ev.Event) || !IsEventActive(Widget.ScheduleId, ev.Event))
			{
				return;
			}

			// Events is bound to the view, so it is changed only through the UI-context task
			// factory.
			_uiTaskFactory.StartNew(() =>
			{
				switch (ev.Event)
				{
					// Parking events are not listed themselves. They update every car number item
					// already in the feed.
					case ParkingEvent parkingEvent:
					{
						foreach (var carEvent in Events.OfType<CarNumberEventViewModel>())
						{
							carEvent.OnParking(parkingEvent, AnalyticsEventsFactory);
						}

						break;
					}
					case PassageExceededEvent passageExceededEvent:
					{
						foreach (var carEvent in Events.OfType<CarNumberEventViewModel>())
						{
							carEvent.OnRepeatedPassage(passageExceededEvent);
						}

						break;
					}
					// Alarm data is attached to both code items and car number items. The async
					// calls are started without awaiting them.
					case AlarmEvent alarmEvent:
					{
						foreach (var codeEvent in Events.OfType<CodeEventViewModel>())
						{
							codeEvent.AddAlarmDataAsync(alarmEvent, AnalyticsEventsFactory);
						}

						foreach (var carEvent in Events.OfType<CarNumberEventViewModel>())
						{
							carEvent.AddAlarmDataAsync(alarmEvent, AnalyticsEventsFactory);
						}

						break;
					}
					default:
					{
						// AddRecycledEvent returns the item that now holds the event. When that
						// item is a different one and it is a chain, ev is appended to it with the
						// picture cap refreshed from MaxFaceTrackCount.
						var item = Events.AddRecycledEvent(ev);

						if (item != ev)
						{
							// This was recycled
							if (item is ChainingEventViewModel chain)
							{
								chain.MaxPictureCount = MaxFaceTrackCount;
								chain.AddEvent(ev);
							}
						}

						break;
					}
				}
			}, _lifeTime.Token);
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception)
		{
		}
	}

	protected override void OnPropertyChanged(string? propertyName)
	{
		base.OnPropertyChanged(propertyName);

		switch (propertyName)
		{
			// Example: lowering MaxEventCount from 50 to 20 sets the new cap and removes the
			// excess items at once.
			case nameof(MaxEventCount):
				Events.MaxCount = MaxEventCount;
				Events.RemoveExcess();
				break;
		}
	}

	public void RemoveEvent(AnalyticsEventViewModel ev)
	{
		Events.RemoveEvent(ev);
	}

	public void SaveEvent(AnalyticsEventViewModel ev)
	{
		GetEventSaver().SaveEvent(ev);
	}

	public void SaveGifEvent(AnalyticsEventViewModel ev)
	{
		GetEventSaver().SaveGifEvent(ev);
	}

	private AnalyticsEventSaver GetEventSaver()
	{
		// A new saver is built for each call from the app options and the background task service.
		return new AnalyticsEventSaver(AppOptions, BackgroundTaskService);
	}

	public void Clear()
	{
		Events.ClearEvents();
	}

	public void RemoveAllChannels()
	{
		AnalyticsChannelProvider.UntrackAll();

		UpdateIsSetup();
	}

	public void Dispose()
	{
		// The lifetime is disposed first, so pending work tied to its token stops before teardown.
		_lifeTime.Dispose();

		SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;

		// The subscription is detached before the writer completes, so no write follows Complete
		// from this handler, and the reader loop can finish.
		EventSubscription.NewEvent -= OnNewEvent;

		_analytics.Writer.Complete();

		AnalyticsLinkService.IsAnalyzingChanged -= AnalyticsLinkService_IsAnalyzingChanged;

		ChangeChannelNotificationWrapper.CollectionChanged -= ChangeChannelNotificationWrapperCollectionChanged;
		ChangeChannelNotificationWrapper.CollectionItemPropertyChanged -=
			 ChangeChannelNotificationWrapperCollectionItemPropertyChanged;
		ChangeChannelNotificationWrapper.UnsubscribeFromAllEvents();

		ChangeConditionsNotificationWrapper.CollectionChanged -= Conditions_CollectionChanged;
		ChangeConditionsNotificationWrapper.UnsubscribeFromAllEvents();

		// The save must come before UntrackAll, or the widget would store empty channel and
		// condition lists.
		SaveWidget();

		AnalyticsChannelProvider.UntrackAll();

		AnalyticsChannelProvider.Dispose();

		EventSubscription.Dispose();

		Clear();
	}

	public EventFeed(IAnalyticsEventSource eventSource, IAnalyticsChannelProvider analyticsChannelProvider,
		IAnalyticsLinkService analyticsLinkService, IUserSettingsStorage settingsStorage,
		IAppOptions appOptions, IBackgroundTaskService backgroundTaskService,
		IAnalyticsEventsFactory analyticsEventsFactory, IScheduleOptions scheduleOptions)
	{
		EventSource = eventSource ?? throw new ArgumentNullException(nameof(eventSource));
		AnalyticsChannelProvider = analyticsChannelProvider ?? throw new ArgumentNullException(nameof(analyticsChannelProvider));
		AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
		SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
		AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
		BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
		AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
		ScheduleOptions = scheduleOptions ?? throw new ArgumentNullException(nameof(scheduleOptions));

		// The subscription is created from the channel provider.
		EventSubscription = EventSource.CreateSubscription(AnalyticsChannelProvider);
		EventSubscription.NewEvent += OnNewEvent;

		// Starts the single channel reader on the thread pool, where TaskWatcher observes the
		// task.
		TaskWatcher.Watch(Task.Run(ReadEventsAsync), "Whoops!");

		// The wrappers observe the provider's read-only collections, which Channels and
		// AnalyticsConditions expose.
		ChangeChannelNotificationWrapper = new ChangeNotificationWrapper(Channels);
		ChangeChannelNotificationWrapper.CollectionChanged += ChangeChannelNotificationWrapperCollectionChanged;
		ChangeChannelNotificationWrapper.CollectionItemPropertyChanged +=
			 ChangeChannelNotificationWrapperCollectionItemPropertyChanged;

		ChangeConditionsNotificationWrapper = new ChangeNotificationWrapper(AnalyticsConditions);
		ChangeConditionsNotificationWrapper.CollectionChanged += Conditions_CollectionChanged;

		AnalyticsLinkService.IsAnalyzingChanged += AnalyticsLinkService_IsAnalyzingChanged;
	}
}
