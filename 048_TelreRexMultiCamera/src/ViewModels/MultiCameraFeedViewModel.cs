/*
 * Presents a multi-camera feed of class-counting alarms as a Catel view model whose main state
 * lives in an IEventFeed model: several properties are mapped to it, and events are added, removed
 * and cleared through it. InitializeAsync subscribes to the event collection and the condition
 * provider, and CloseAsync unsubscribes, drops the list filter and destroys any open dialogs, so
 * the two must be paired. Loading recent events queries every distinct server, merges the results
 * by time, and adds each alarm followed by its notify events. The selection can follow the first
 * event in the list until the user picks one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using TelreRex.MultiCamera.Core;
using TelreRex.UICommon;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.MultiCamera.ViewModels
{
	public class MultiCameraFeedViewModel : ClassCountingViewModelBase
	{
		/// <summary>
		/// Its token is passed to every recent-event request started by GetRecentEvents.
		/// </summary>
		private readonly Lifetime _lifetime = new Lifetime();

		public MultiCameraFeedViewModel( IEventFeed eventFeed, IViewModelFactory viewModelFactory,
			IAnalyticsEventsFactory analyticsEventsFactory, IEventsOnMapFactory eventsOnMapFactory, IDialogService dialogService,
			IServerProvider serverProvider, IClassCountingConditionProvider classCountingConditionProvider )
			: base( viewModelFactory, analyticsEventsFactory, eventsOnMapFactory )
		{
			// eventFeed is the one dependency checked for null here, since the default collection
			// view is taken from its Events right below.
			EventFeed = eventFeed ?? throw new ArgumentNullException( nameof( eventFeed ) );
			DialogService = dialogService;
			ServerProvider = serverProvider;
			ClassCountingConditionProvider = classCountingConditionProvider;
			Dialogs = new ObservableCollection<ViewModelBase>();
			// The default view is shared with any other binding to eventFeed.Events, so its filter
			// applies there too; UpdateSelectedEvent consults it and CloseAsync resets it.
			AnalyticsEventsListView = ( System.Windows.Data.CollectionView ) System.Windows.Data.CollectionViewSource.GetDefaultView( eventFeed.Events );
			SelectLastEventCommand = new Command( SelectLastEvent );
			RemoveEventCommand = new Command<ClassCountingAlarmEventViewModel>( RemoveEvent );
			ClearCommand = new Command( ClearAllEvents );
			// Both search commands are enabled only while at least one class-counting condition
			// exists, as reported by HasAnyAnalytics.
			GetRecentEventsCommand = new Command( GetRecentEvents, HasAnyAnalytics );
			FindObjectCommand = new Command( FindAnyEvents, HasAnyAnalytics );
			// The predicate always allows execution; the same instance is handed to each find
			// dialog opened by FindAnyEvents.
			SaveEventCommand = new Command<AnalyticsEventViewModel>( ev => EventFeed.SaveEvent( ev ), _ => true, SecurityCommandsTags.ExportSnapshotCommandTag );
		}

		public static readonly PropertyData EventFeedProperty = RegisterProperty<MultiCameraFeedViewModel, IEventFeed>(
			x => x.EventFeed);

		public static readonly PropertyData IsSetupProperty = RegisterProperty<MultiCameraFeedViewModel, bool>(
			x => x.IsSetup);

		public static readonly PropertyData EventsProperty =
			RegisterProperty<MultiCameraFeedViewModel, EventsCollection>(x => x.Events);

		public static readonly PropertyData IsAnyAnalyticsConnectedProperty
			= RegisterProperty<MultiCameraFeedViewModel, bool>(x => x.IsAnyAnalyticsConnected);

		public static readonly PropertyData IsAnyConditionsAvailableProperty
			= RegisterProperty<MultiCameraFeedViewModel, bool>(x => x.IsAnyConditionsAvailable);

		/// <summary>
		/// The default of 200 applies until the EventImageSize mapping keeps the value in step with
		/// the feed model.
		/// </summary>
		public static readonly PropertyData EventImageSizeProperty
			= RegisterProperty<MultiCameraFeedViewModel, int>(x => x.EventImageSize, 200);

		public static readonly PropertyData IsFindingLastProperty
			= RegisterProperty<MultiCameraFeedViewModel, bool>(x => x.IsFindingLast, false);

		[ViewModelToModel(nameof(EventFeed), "EventImageSize")]
		public int EventImageSize
		{
			get => GetValue<int>(EventImageSizeProperty);
			set => SetValue(EventImageSizeProperty, value);
		}

		public ObservableCollection<ViewModelBase> Dialogs { get; }

		/// <summary>
		/// The ViewModelToModel properties read and write through this instance; IEditableObject
		/// support is off, so the model is not snapshotted or rolled back.
		/// </summary>
		[Model(SupportIEditableObject = false)]
		private IEventFeed EventFeed
		{
			get => GetValue<IEventFeed>(EventFeedProperty);
			set => SetValue(EventFeedProperty, value);
		}

		[ViewModelToModel(nameof(EventFeed), "IsSetup")]
		public bool IsSetup => GetValue<bool>(IsSetupProperty);

		[ViewModelToModel(nameof(EventFeed), "Events")]
		public MultiCameraEventsCollection Events => GetValue<MultiCameraEventsCollection>(EventsProperty);

		public bool IsAnyAnalyticsConnected
		{
			get => GetValue<bool>(IsAnyAnalyticsConnectedProperty);
			private set => SetValue(IsAnyAnalyticsConnectedProperty, value);
		}

		public bool IsAnyConditionsAvailable
		{
			get => GetValue<bool>(IsAnyConditionsAvailableProperty);
			private set => SetValue(IsAnyConditionsAvailableProperty, value);
		}

		protected IDialogService DialogService { get; }
		private IServerProvider ServerProvider { get; }
		private IClassCountingConditionProvider ClassCountingConditionProvider { get; }

		/// <summary>
		/// Set by SelectLastEvent; while it is true, every change to Events reselects the first
		/// event, and a manual selection clears it.
		/// </summary>
		private bool IsSelectedLast { get; set; }

		public Command SelectLastEventCommand { get; }
		public Command<ClassCountingAlarmEventViewModel> RemoveEventCommand { get; }
		public Command ClearCommand { get; }
		public Command GetRecentEventsCommand { get; }
		public Command FindObjectCommand { get; }
		public Command<AnalyticsEventViewModel> SaveEventCommand { get; }

		public ObservableCollection<ColumnSetting> ColumnsSettings { get; set; }

		public bool IsFindingLast
		{
			get => GetValue<bool>( IsFindingLastProperty );
			private set => SetValue( IsFindingLastProperty, value );
		}

		private void OnCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			UpdateAnalyticsConnected();
		}

		private void UpdateAnalyticsConnected()
		{
			// A condition counts as connected when it is not deleted in the provider and its ID
			// also appears in the feed; for example, provider IDs {1, 2 deleted} and feed IDs {2,
			// 3} give no match.
			var connectedAnalytics = ClassCountingConditionProvider.AllConditions.Where( x => !x.IsDeleted )
				.Join( EventFeed.AnalyticsConditions, condition => condition.ID, feedCondition => feedCondition.ID,
					( condition, feedCondition ) => condition );

			IsAnyAnalyticsConnected = connectedAnalytics.Any();

			// Unlike the check above, this one also counts deleted conditions, and it is what
			// enables the two search commands.
			IsAnyConditionsAvailable = ClassCountingConditionProvider.AllConditions.Any();
		}

		private void FindAnyEvents()
		{
			var findEventsViewModel = ViewModelFactory.CreateViewModel<FindClassCountingAlarmEventsViewModel>();
			if( findEventsViewModel is not null )
			{
				findEventsViewModel.SaveEventCommand = SaveEventCommand;
				// The handler unhooks itself when the dialog closes, then removes and destroys the
				// dialog.
				findEventsViewModel.CloseViewModel += FindClassCountingAlarmViewModelOnCloseViewModel;
			}

			PushDialog( findEventsViewModel );
		}

		private void FindClassCountingAlarmViewModelOnCloseViewModel( object sender, EventArgs e )
		{
			var vm = ( FindClassCountingAlarmEventsViewModel ) sender;
			// Unsubscribing before destruction leaves the closed view model with no reference back
			// to this one.
			vm.CloseViewModel -= FindClassCountingAlarmViewModelOnCloseViewModel;
			PopDialog( vm );
			CatelViewModelHelper.Destroy( vm );
		}

		private bool HasAnyAnalytics()
		{
			return IsAnyConditionsAvailable;
		}

		protected override Task InitializeAsync()
		{
			Events.ObjectTypesChanged += Events_TypesChanged;
			((INotifyCollectionChanged)ClassCountingConditionProvider.AllConditions).CollectionChanged += OnCollectionChanged;
			// Filters are seeded with the object types already in the collection;
			// Events_TypesChanged keeps them current after that.
			ObjectsFilterViewModel.InitializeAllFilters( EventFeed.RealtimeFilter, Events.GetObjectTypesInCollection() );
			((INotifyCollectionChanged)Events).CollectionChanged += Events_CollectionChanged;
			// The flags are computed once now, because OnCollectionChanged only fires on later
			// changes to the condition list.
			UpdateAnalyticsConnected();
			return base.InitializeAsync();
		}

		private void GetRecentEvents()
		{
			// The task is not awaited; TaskWatcher observes it and reports any failure with this
			// message.
			TaskWatcher.Watch( GetRecentEventsAsync( _lifetime.Token ), "Get recent events failed!" );
		}

		private async Task GetRecentEventsAsync( CancellationToken cancellationToken )
		{
			// The flag stays set for the whole query and is reset in finally, even on failure or
			// cancellation.
			IsFindingLast = true;
			try
			{
				await GetRecentEventsCoreAsync( cancellationToken ).ConfigureAwait( false );
			}
			finally
			{
				IsFindingLast = false;
			}
		}

		private List<IServerConditions> GetServers()
		{
			// Servers without analytics are skipped, and Distinct drops repeats when several
			// servers expose the same conditions object, so each is queried once.
			return ServerProvider.Servers.Select( x => x.Analytics?.ServerConditions )
				.Where( x => x is not null ).Distinct().ToList();
		}

		private static IReadOnlyList<Type> PrepareEventTypes( IReadOnlyList<Type> eventTypes )
		{
			// Returns null when eventTypes already contains every type the feed can show;
			// otherwise it returns the list unchanged.
			var missingTypes =
				EventFeedHelper.GetEventTypesForEventFeed().Except( eventTypes ).ToList();
			if( !missingTypes.Any() )
				return null;
			return eventTypes;
		}

		private static IReadOnlyList<Type> PrepareObjectTypes( IReadOnlyList<Type> objectTypes )
		{
			// Same rule as PrepareEventTypes, applied to object types.
			var missingTypes =
				EventFeedHelper.GetObjectTypesForEventFeed().Except( objectTypes ).ToList();
			if( !missingTypes.Any() )
				return null;
			return objectTypes;
		}

		private async Task GetRecentEventsCoreAsync( CancellationToken cancellationToken )
		{
			var servers = GetServers();
			// With no servers there is nothing to query, and returning here also keeps the
			// division in GetEventCountPerServer away from zero.
			if( servers.Count == 0 )
			{
				return;
			}

			var count = GetEventCountPerServer( EventFeed.MaxEventCount, servers.Count );

			// Requests the newest events first, with pictures, and only for the conditions
			// attached to this feed.
			var filterRequest = new ClassCountingEventsFilterRequest
			{
				Conditions = EventFeed.AnalyticsConditions.Select( x => x.ID ).ToList(),
				Count = count,
				WithPictures = true,
				OrderByDescending = true
			};

			// Each server's results are merged into one stream ordered newest first by timestamp.
			var filteredEvents = ( await servers.Select( x => x.GetAlarmEventsAsync( filterRequest, cancellationToken ) )
										  .GetSortedStreamAsync(
											  ( a, b ) => b.Timestamp.CompareTo( a.Timestamp ), cancellationToken )
										  .ToListAsync( cancellationToken ) ).ToList()
			   ;
			// Reversed so the oldest events are added first and the newest are added last.
			filteredEvents.Reverse();

			foreach( var ev in filteredEvents )
			{
				// ConfigureAwait(true) keeps the continuation on the captured context, because
				// AddEvent below changes collections that the UI binds to.
				var eventViewModel = await AnalyticsEventsFactory
									  .GetEventViewModelAsync( ev, EventContext.ArchiveRestrict, cancellationToken )
									  .ConfigureAwait( true );

				List<AnalyticsEvent> notifyEvents = null;
				switch( ev )
				{
				// Only alarm events carry notify events; any other event kind leaves notifyEvents
				// null.
				case ClassCountingAlarmEvent alarmEvent:

					notifyEvents = ( await servers.Select( x =>
														x.GetNotifyEventsConditionAsync(
															new GetEventsRequest( alarmEvent.NotifyEvents, true ), cancellationToken ) )
											   .GetSortedStreamAsync( ( a, b ) => b.Timestamp.CompareTo( a.Timestamp ),
												   cancellationToken )
											   .ToListAsync( cancellationToken ) ).ToList()
					   ;

					break;
				}

				// An event the factory could not turn into a view model is skipped together with
				// its notify events.
				if( eventViewModel is not null )
				{
					EventFeed.AddEvent( eventViewModel );

					if( notifyEvents is not null )
					{
						foreach( var notifyAnalyticsEvent in notifyEvents )
						{
							var notifyEventModel = await AnalyticsEventsFactory.GetEventViewModelAsync( notifyAnalyticsEvent,
								EventContext.ArchiveRestrict, cancellationToken ).ConfigureAwait( true );
							if( notifyEventModel is ClassCountingNotifyEventViewModel notifyEvent )
							{
								// Links the notify event to the alarm that was just added before
								// it goes into the feed.
								notifyEvent.UpdateAlarmID( eventViewModel.ID );
							}

							EventFeed.AddEvent( notifyEventModel );
						}
					}
				}
			}
		}

		private static int GetEventCountPerServer( int feedCapacity, int serverCount )
		{
			// Takes at least 20 (or the whole capacity if that is smaller) and at most 50 per
			// server: capacity 100 over 3 servers gives max(20, 33) = 33; capacity 10 over 4
			// servers gives max(10, 2) = 10; capacity 500 over 2 servers gives 250, capped to 50.
			return Math.Min( Math.Max( Math.Min( 20, feedCapacity ),
				feedCapacity / serverCount ), 50 );
		}

		private void Events_TypesChanged( object sender, HashSet<Type> typesInCollection )
		{
			ObjectsFilterViewModel.RefreshFilters( typesInCollection );
		}

		private void Events_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			// Any change to the events re-evaluates the automatic selection.
			UpdateSelectedEvent();
		}

		/// <summary>
		/// Runs as a command handler without returning a task; EventFeed.Clear runs only if the
		/// user confirms.
		/// </summary>
		private async void ClearAllEvents()
		{
			if( await ShowConfirmClearDialogAsync().ConfigureAwait( true ) )
				EventFeed.Clear();
		}

		private Task<bool> ShowConfirmClearDialogAsync()
		{
			return DialogService.ShowConfirmDialogAsync( this,
				Client.Localization.Global.Language.ClearEventsDilaogTitleText,
				Client.Localization.Global.Language.ClearEventsDilaogBodyText );
		}

		private void SelectLastEvent()
		{
			IsSelectedLast = true;
			UpdateSelectedEvent();
		}

		private bool IsManualSelection { get; set; }

		protected bool SelectedEventCanBeNull { get; } = false;

		public GridLength LeftLength
		{
			get => new GridLength( ( ( MultiCameraWidget ) EventFeed.Widget ).LeftLength, GridUnitType.Star );
			// The setter stores only the numeric value, so the unit is dropped and the getter
			// always rebuilds a star length.
			set => ( ( MultiCameraWidget ) EventFeed.Widget ).LeftLength = value.Value;
		}

		public GridLength RightLength
		{
			get => new GridLength( ( ( MultiCameraWidget ) EventFeed.Widget ).RightLength, GridUnitType.Star );
			set => ( ( MultiCameraWidget ) EventFeed.Widget ).RightLength = value.Value;
		}

		private void RemoveEvent( ClassCountingAlarmEventViewModel @event )
		{
			if( @event is null )
			{
				return;
			}

			EventFeed.RemoveEvent( @event );
		}

		private void UpdateSelectedEvent()
		{
			// Automatic selection runs while following the latest event, or whenever nothing is
			// selected.
			if( IsSelectedLast || !CheckSelectedEvent() )
			{
				// Cleared during the programmatic change, so OnPropertyChanged does not treat it
				// as the user's choice and reset IsSelectedLast.
				IsManualSelection = false;

				if( Events.FirstOrDefault() is { } vm )
				{
					// The first event is chosen only if both the object-type filter and the list
					// view's filter accept it; otherwise the current selection stays.
					if( ObjectsFilterViewModel.IsAcceptable( ( ( ClassCountingAlarmEventViewModel ) vm ).ObjectClassType.GetType() )
						&& AnalyticsEventsListView.PassesFilter( vm ) )
					{
						SelectedEvent = ( ClassCountingAlarmEventViewModel ) vm;
					}
				}
				else
				{
					// An empty list clears the selection.
					SelectedEvent = null;
				}

				IsManualSelection = true;
			}
		}

		protected override void OnPropertyChanged( AdvancedPropertyChangedEventArgs e )
		{
			base.OnPropertyChanged( e );

			if( e.PropertyName == nameof( SelectedEvent ) )
			{
				// Only a selection made outside UpdateSelectedEvent stops the following of the
				// latest event.
				if( IsManualSelection )
				{
					IsSelectedLast = false;
				}

				RemoveEventCommand?.RaiseCanExecuteChanged();
			}
		}

		private bool CheckSelectedEvent()
		{
			// SelectedEventCanBeNull is always false here, so the result is simply whether an
			// event is selected.
			if( SelectedEventCanBeNull )
			{
				return false;
			}

			return SelectedEvent is not null;
		}

		protected override Task CloseAsync()
		{
			((INotifyCollectionChanged)Events).CollectionChanged -= Events_CollectionChanged;
			Events.ObjectTypesChanged -= Events_TypesChanged;
			((INotifyCollectionChanged)ClassCountingConditionProvider.AllConditions).CollectionChanged -= OnCollectionChanged;

			AnalyticsEventsListView.Filter = null;
			// A reversed copy closes dialogs newest first and lets Dialogs be modified inside the
			// loop.
			foreach( var viewModel in Dialogs.Reverse().ToList() )
			{
				PopDialog( viewModel );

				if( viewModel is ViewModelBase removingVm )
				{
					CatelViewModelHelper.Destroy( removingVm );
				}
			}

			return base.CloseAsync();
		}

		private void PushDialog( ViewModelBase dialogViewModel )
		{
			Dialogs.Add( dialogViewModel );
		}

		private void PopDialog( ViewModelBase vm )
		{
			Dialogs.Remove( vm );
		}
	}
}
