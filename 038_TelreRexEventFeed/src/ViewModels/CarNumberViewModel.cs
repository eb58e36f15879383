/*
 * View model for a licence-plate event feed. It builds its commands and move-direction lists in
 * the constructor and reads feature flags from the feed's CarNumberWidget.
 * GetRecentEventsCoreAsync loads recent events in one of two ways. In alarm-only mode it finds the
 * newest alarms and then fetches the plate events that caused them. Otherwise it fetches plate
 * events filtered by recognition state and then the alarms tied to their IDs. In both modes every
 * plate event is combined with parking, repeated-passage and alarm data by AddEventsAsync before
 * it enters the feed. Adding, editing, searching and parking views open as dialogs, and the add
 * commands are re-evaluated whenever selection, analysing state or an event changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;
using TelreRex.Client.SDK;
using ParkingAssistant = TelreRex.Client.SDK.ParkingAssistant;
using TelreRex.Client.ViewModels;
using TelreRex.Common;
using TelreRex.EventFeed.Common.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
	public class CarNumberViewModel : NumberViewModel<CarNumberEventViewModel>
	{
		public CarNumberViewModel(IEventFeed eventFeed,
			IViewModelFactory viewModelFactory,
			IDialogService dialogService,
			Client.IAppOptions appOptions,
			IAnalyticsLinkService analyticsLinkService,
			IAnalyticsEventsFactory analyticsEventsFactory,
			IEventsOnMapFactory eventsOnMapFactory)
			: base(eventFeed, viewModelFactory, dialogService, appOptions, analyticsLinkService, analyticsEventsFactory, eventsOnMapFactory)
		{
			// A plate camera sees a car come toward it or move away; the search also offers "any".
			CertainMoveDirections = new ObservableCollection<MoveDirection> { new TowardMoveDirection(), new BackwardMoveDirection(), new UnknownMoveDirection() };
			// The search list holds four entries, Any, Toward, Backward and Unknown, while the
			// editor gets only the three in CertainMoveDirections.
			AvailableMoveDirections = new ObservableCollection<MoveDirection>(CertainMoveDirections.Prepend(new AnyMoveDirection()));

			// Both add commands share one handler but use different guards: this one checks the
			// event passed in, and AddCarCommand checks the selected event.
			AddCarFromEventCommand = new TaskCommand<CarNumberEventViewModel>(AddNewCarAsync, CanAddCarFromEvent);
			AddCarCommand = new TaskCommand<CarNumberEventViewModel>(AddNewCarAsync, CanAddCar);
			// These tasks are not awaited here; TaskWatcher.Watch receives each one with a message
			// to use if it fails.
			FindParkingCommand = new Command<CarNumberEventViewModel>(ev => TaskWatcher.Watch(FindParkingAsync(ev), "Find parking failed!"));
			FindNowOnParkingCommand = new Command(() => TaskWatcher.Watch(CreateNowInParkingViewModelAsync(), "Now in parking failed!"));
			AddCarOnParkingCommand = new Command<CarNumberEventViewModel>(AddCarOnParking, CanAddCarOnParking);

			// Lets other views ask this feed to re-check whether a car can be added from an event.
			ModifyingCallback = () => AddCarFromEventCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Services are resolved on every access from those that the client registers.
		/// </summary>
		private ICarRecognitionService? CarRecognitionService => ServiceLocator.Default.ResolveType<ICarRecognitionService>();
		/// <summary>
		/// Like CarRecognitionService, each of these properties resolves its service again on every
		/// read and can yield null.
		/// </summary>
		private IParkingService? ParkingService => ServiceLocator.Default.ResolveType<IParkingService>();
		private IRepeatedPassageService? RepeatedPassageService => ServiceLocator.Default.ResolveType<IRepeatedPassageService>();
		private Client.SDK.ICarsDictionaryService? CarsDictionaryService => ServiceLocator.Default.ResolveType<Client.SDK.ICarsDictionaryService>();

		public TaskCommand<CarNumberEventViewModel> AddCarFromEventCommand { get; }

		public TaskCommand<CarNumberEventViewModel> AddCarCommand { get; }

		public Command<CarNumberEventViewModel> FindParkingCommand { get; }

		public Command FindNowOnParkingCommand { get; }

		public Command<CarNumberEventViewModel> AddCarOnParkingCommand { get; }

		public Action ModifyingCallback { get; }

		/// <summary>
		/// This flag and the four below are false whenever the feed's widget is not a
		/// CarNumberWidget.
		/// </summary>
		public bool IsParkingEnabled => EventFeed.Widget is CarNumberWidget w
			&& w.IsParkingEnabled;

		public bool IsRulesEnabled => EventFeed.Widget is CarNumberWidget w
			&& w.IsRulesEnabled;

		public bool OnlyAlarmCar => EventFeed.Widget is CarNumberWidget w
			&& w.OnlyAlarmCar;

		public bool ShowNotRecognized => EventFeed.Widget is CarNumberWidget w
			&& w.ShowNotRecognized;

		public bool ShowNotFound => EventFeed.Widget is CarNumberWidget w
			&& w.ShowNotFound;

		/// <summary>
		/// Resolved once when the object is created; ResolveRequiredType throws if no assistant is
		/// registered.
		/// </summary>
		private ICarAlarmEventAssistant AlarmEventAssistant { get; } = ServiceLocator.Default.ResolveRequiredType<ICarAlarmEventAssistant>();

		private void AddCarOnParking(CarNumberEventViewModel ev)
		{
		}

		private bool CanAddCarOnParking(CarNumberEventViewModel ev) => true;

		/// <summary>
		/// The add guards call CanOperateAnalytics, so a change in analysing state must refresh
		/// them.
		/// </summary>
		protected override void OnIsAnalyzingChanged()
		{
			base.OnIsAnalyzingChanged();

			// Enable/Disable command to add car
			AddCarFromEventCommand?.RaiseCanExecuteChanged();
			AddCarCommand?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// The parameter is ignored; the result depends only on the current SelectedEvent.
		/// </summary>
		private bool CanAddCar(CarNumberEventViewModel a) => CanOperateAnalytics(SelectedEvent);

		/// <summary>
		/// Example: an event with Number "A1" and an empty CarID enables the command; once a CarID
		/// is set, or if the number is empty, it is disabled.
		/// </summary>
		private bool CanAddCarFromEvent(CarNumberEventViewModel carNumberEvent)
		{
			return
				CanOperateAnalytics(carNumberEvent)
				&& string.IsNullOrEmpty(carNumberEvent?.CarID)
				&& !string.IsNullOrEmpty(carNumberEvent?.Number);
		}

		/// <summary>
		/// The logic receives the source event, the current feed events, the channels and the
		/// services. The dialog's result is not inspected.
		/// </summary>
		private async Task AddNewCarAsync(CarNumberEventViewModel carNumberEvent, CancellationToken cancellationToken)
		{
			var logic = new AddNewCarLogic(
				carNumberEvent,
				Events,
				EventFeed.Channels,
				AnalyticsLinkService,
				CarRecognitionService,
				CarsDictionaryService);

			// ConfigureAwait(true) keeps the continuation on the calling context, so
			// RaiseCanExecuteChanged runs where the dialog was opened.
			_ = await CreateDialogAsync<AddNewCarViewModel, AddNumberResult>(logic).ConfigureAwait(true);

			// Will be checked found car for add
			AddCarFromEventCommand?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// The generic add action has no source event, so null is passed as the event.
		/// </summary>
		protected override Task AddObjectAsync(CancellationToken cancellationToken)
		{
			return AddNewCarAsync(null, cancellationToken);
		}

		/// <summary>
		/// Null-conditional access lets a search start without an event, leaving Text and Country
		/// null.
		/// </summary>
		protected override FindTextParameter CreateSearchParameter(CarNumberEventViewModel ev)
		{
			return new FindCarNumberParameter
			{
				Text = ev?.Number,
				Country = ev?.Country?.Alpha2Name,
				Channels = EventFeed.Channels,
				AvailableMoveDirections = AvailableMoveDirections,
				CertainMoveDirections = CertainMoveDirections,
				Columns = ColumnsSettings,
				IsRulesEnabled = IsRulesEnabled
			};
		}

		/// <summary>
		/// Only an event already in Events with the same ID is refreshed; changes for unknown IDs
		/// are ignored.
		/// </summary>
		protected override async void OnFindEventModified(object? sender, CarNumberEventViewModel ev)
		{
			try
			{
				var number = Events.FirstOrDefault(x => x.ID == ev.ID) as CarNumberEventViewModel;
				if (number == null)
					return;

				// The edited fields are copied into a new appearance, and the country is reduced
				// to its Alpha2Name code.
				number.UpdateEvent(new LicensePlateAppearance
				{
					Number = ev.Number,
					Country = ev.Country?.Alpha2Name,
					CarID = ev.CarID,
					Direction = ev.Direction,
					State = ev.State,
					WasModified = ev.WasEdited
				});

				// Reloads the properties that depend on the cars dictionary after the plate data
				// has changed.
				await number.SetSpecificPropertiesAsync(CarsDictionaryService).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception)
			{
			}
		}

		private Task FindParkingAsync(CarNumberEventViewModel a)
		{
			return CreateFindParkingViewModelAsync();
		}

		private Task CreateFindParkingViewModelAsync()
		{
			return CreateDialogAsync<FindParkingViewModel, bool>(EventFeed);
		}

		private Task CreateNowInParkingViewModelAsync()
		{
			return CreateDialogAsync<NowInParkingViewModel, bool>(EventFeed);
		}

		protected override FindTextEventViewModel<CarNumberEventViewModel> CreateFindNumberViewModel(FindTextParameter findTextParameter)
		{
			return ViewModelFactory.CreateViewModel<FindCarNumberViewModel>(findTextParameter);
		}

		/// <summary>
		/// Parking events are fetched only when the widget enables parking; otherwise an empty list
		/// is passed on. The markers come from the feed's channels and scope both alarm requests
		/// below.
		/// </summary>
		protected override async Task GetRecentEventsCoreAsync(int count, CancellationToken cancellationToken)
		{
			IReadOnlyList<ParkingEvent> allParkingEvents = new List<ParkingEvent>();
			if (((CarNumberWidget)EventFeed.Widget).IsParkingEnabled)
				allParkingEvents = await ParkingAssistant
					.GetRecentParkingEventsAsync(ParkingService!, count, cancellationToken)
					.ConfigureAwait(false);

			var markers = EventFeed.Channels
				.Select(x => x.Channel.UniqueMarker)
				.ToList();

			IReadOnlyList<LicensePlateAppearance>? allCarEvents;
			IReadOnlyList<AlarmEvent>? allAlarmEvents;
			// Alarm-only mode: up to count alarms, newest first, are loaded, and their
			// CauseEventID values select which plate events to show.
			if (OnlyAlarmCar)
			{
				var request = new FindCarAlarmEventsRequest
				{
					Count = count,
					Markers = markers,
					OrderByDescending = true,
				};

				allAlarmEvents = await AlarmEventAssistant
					.GetCarAlarmsAsync(request, EventFeed.Channels, cancellationToken)
					.ConfigureAwait(false);

				var ids = allAlarmEvents
					.Select(x => x.CauseEventID)
					.ToList();
				allCarEvents = await GetEventsAsync(ids, EventFeed.Channels, cancellationToken)
					.ConfigureAwait(false);
				IReadOnlyList<string> allRepeatedPassageEvents = new List<string>();
				// Repeated-passage data is requested only when the widget enables it, and only for
				// the plate events just loaded.
				if (((CarNumberWidget)EventFeed.Widget).IsRepeatedPassageEnabled)
					allRepeatedPassageEvents = await RepeatedPassageService
						.GetRecentRepeatedPassageEventsAsync(allCarEvents.Select(x => x.ID), cancellationToken)
						.ConfigureAwait(false);

				await AddEventsAsync(allCarEvents, allParkingEvents, allRepeatedPassageEvents,allAlarmEvents, cancellationToken).ConfigureAwait(false);
			}
			else
			{
				// Event types with no matching recognition state are dropped. For example, if
				// EventTypes holds the recognized-number and car-detected types, the filter
				// becomes [Recognized, NotFound].
				var states = EventFeed.EventTypes
					.Select(ConvertState)
					.Where(x => x != null)
					.ToList();

				allCarEvents = await LprAssistant
					.GetRecentEventsAsync(CarRecognitionService, count, EventFeed.Channels, states!, cancellationToken)
					.ConfigureAwait(false);

				var ids = allCarEvents
					.Select(x => x.ID)
					.ToList();

				// Alarms are limited to the traces of the loaded plate events, with no count or
				// time range set.
				var request = new FindCarAlarmEventsRequest
				{
					TraceIds = ids,
					Markers = markers,
				};

				allAlarmEvents = await AlarmEventAssistant
					.GetCarAlarmsAsync(request, EventFeed.Channels, cancellationToken)
					.ConfigureAwait(false);
				IReadOnlyList<string> allRepeatedPassageEvents = new List<string>();
				if (((CarNumberWidget)EventFeed.Widget).IsRepeatedPassageEnabled)
					allRepeatedPassageEvents = await RepeatedPassageService
						.GetRecentRepeatedPassageEventsAsync(allCarEvents.Select(x => x.ID), cancellationToken)
						.ConfigureAwait(false);

				await AddEventsAsync(allCarEvents, allParkingEvents, allRepeatedPassageEvents,allAlarmEvents, cancellationToken).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Maps each of the three feed event types to its recognition state and returns null for
		/// any other type.
		/// </summary>
		private static RecognitionState? ConvertState(Type type)
		{
			if (type == typeof(CarNumberRecognizedEvent))
				return RecognitionStates.Recognized;

			else if (type == typeof(CarNumberUnrecognizedEvent))
				return RecognitionStates.NotRecognized;

			else if (type == typeof(CarDetectedEvent))
				return RecognitionStates.NotFound;

			return null;
		}

		/// <summary>
		/// Every recognizer for the channels receives the same ID request. Appearances reported by
		/// more than one recognizer are merged by DistinctEntities, and the result is sorted oldest
		/// first by StartTime.
		/// </summary>
		private async Task<IReadOnlyList<LicensePlateAppearance>> GetEventsAsync(IReadOnlyList<string> events,
			IReadOnlyList<TrackedAnalyticsChannel> channels, CancellationToken cancellationToken)
		{
			var request = new GetEventsRequest(events, true);
			var serverChannels = channels.Select(x => x.Channel);

			return (await AlarmEventAssistant.GetCarRecognition(serverChannels)
				.Select(x => x.GetEventsAsync(request, cancellationToken))
				.InCompletionOrder()
				.LoadAsync(cancellationToken)
				.ConfigureAwait(false))
				.SelectMany(x => x.Appearances)
				.Where(x => x is not null)
				.DistinctEntities()
				.OrderBy(x => x.StartTime)
				.ToList();
		}

		/// <summary>
		/// Cancellation is checked before each plate event. Every parking event, repeated-passage
		/// ID and alarm is offered to each car event, and matching is left to the car event's own
		/// methods. Events that the factory turns into null are skipped.
		/// </summary>
		private async Task AddEventsAsync(
			IReadOnlyList<LicensePlateAppearance> carEvents,
			IReadOnlyList<ParkingEvent> parkingEvents,
			IReadOnlyList<string> repeatedPassageEvents,
			IReadOnlyList<AlarmEvent> alarmEvents,
			CancellationToken cancellationToken)
		{
			foreach (var ev in carEvents)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var carEvent = await AnalyticsEventsFactory.CreateCarEventAsync(ev, EventContext.ArchiveRestrict, cancellationToken).ConfigureAwait(false);
				if (carEvent == null)
					continue;

				foreach (var p in parkingEvents)
					carEvent.OnParking(p, AnalyticsEventsFactory);
				
				foreach (var rp in repeatedPassageEvents)
					carEvent.OnRepeatedPassage(rp);

				foreach (var a in alarmEvents)
					await carEvent.AddAlarmDataAsync(a, AnalyticsEventsFactory).ConfigureAwait(false);

				EventFeed.AddEvent(carEvent);
			}
		}

		private IEnumerable<Task<ParkingAppearanceResponse>> RequestLastParkingEventsAsync(int count, CancellationToken cancellationToken)
		{
			var request = new LastParkingRecognitionRequest(count);

			return ParkingService.GetAllActive()
				.Select(x => x.GetRecentParkingEventsAsync(request, cancellationToken));
		}

		private IEnumerable<Task<ParkingAppearanceResponse>> RequestActiveParkingEventsAsync(CancellationToken cancellationToken)
		{
			var request = new GetActiveParkingRequest();

			return ParkingService.GetAllActive()
				.Select(x => x.GetActiveParkingAsync(request, cancellationToken));
		}

		/// <summary>
		/// The editor is offered only the three certain directions, not Any. A null result ends the
		/// method without refreshing the add command.
		/// </summary>
		protected override async void EditEvent(CarNumberEventViewModel @event)
		{
			if (@event is null)
				return;

			var parameter = new EditNumberParameter<CarNumberEventViewModel>
			{
				TextEvent = @event,
				AvailableDirections = CertainMoveDirections
			};

			var result = await CreateDialogAsync<CarEventEditorViewModel, EditTextResult>(parameter).ConfigureAwait(true);
			if (result is null)
				return;

			AddCarFromEventCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// A new selection changes both add guards, since they read SelectedEvent or the selected
		/// event's plate and car ID.
		/// </summary>
		protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.PropertyName == nameof(SelectedEvent))
			{
				// Enable/Disable command to add car
				AddCarCommand?.RaiseCanExecuteChanged();
				AddCarFromEventCommand?.RaiseCanExecuteChanged();
			}
		}

		protected override CarNumberEventViewModel? GetFirstEvent()
		{
			// Optimization for made request
			if (!OnlyAlarmCar)
				base.GetFirstEvent();

			// The list view is moved to its first item, and that item is returned only if it is a
			// CarNumberEventViewModel; otherwise the result is null.
			AnalyticsEventsListView.MoveCurrentToFirst();

			if (AnalyticsEventsListView.CurrentItem is not CarNumberEventViewModel ev)
				return null;

			return ev;
		}
	}
}
