/*
 * A view model that shows a collection of analytics events in a WPF list through a filtered
 * CollectionView, with commands to save an event as a snapshot or GIF and to open a map of the
 * events. The constructor stores dependencies, creates the commands and subscribes to the
 * export-snapshot security tag. InitializeAsync builds the filter view model, installs the view's
 * filter predicate and subscribes to the map factory, the collection and its type set. CloseAsync
 * removes those subscriptions, destroys the filter view model and clears the events. The map
 * dialog lives in BottomViewModel, and any existing one is destroyed before another replaces it.
 */
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Data;
using TelreRex.Client.SDK;
using TelreRex.Client.Models.Security;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK.Services.BackgroundTaskService;

namespace TelreRex.Client.ViewModels
{
    public class AnalyticsEventsListViewModel : ViewModelBase, IEventsListViewModel<AnalyticsEventViewModel>
    {
        #region Public dependency properties

        /// <summary>
        /// EventImageSize defaults to 200 and IsAutoAnimating to false; the other registered
        /// properties start at their type's default.
        /// </summary>
        public static readonly PropertyData EventImageSizeProperty = RegisterProperty<AnalyticsEventsListViewModel, int>(x => x.EventImageSize, 200);
        public static readonly PropertyData IsAutoAnimatingProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(x => x.IsAutoAnimating, false);
        public static readonly PropertyData EventsFilterViewModelProperty = RegisterProperty<AnalyticsEventsListViewModel, EventsFilterViewModel>(x => x.EventsFilterViewModel);
        public static readonly PropertyData BottomViewModelProperty = RegisterProperty<AnalyticsEventsListViewModel, ViewModelBase>(x => x.BottomViewModel);
        /// <summary>
        /// This backing field holds IsEventsOnMapViewAccessible despite its different name, so any
        /// property-change handling keyed on it refers to that property.
        /// </summary>
        public static readonly PropertyData ObjectMapAvailableProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(x => x.IsEventsOnMapViewAccessible);
        public static readonly PropertyData TotalEventsProperty = RegisterProperty<AnalyticsEventsListViewModel, int>(x => x.TotalEvents);
        public static readonly PropertyData IsEventListCellExpandedProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(x => x.IsEventListCellExpanded);
        public static readonly PropertyData IsClassConfidenceShownProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(x => x.IsClassConfidenceShown);
        public static readonly PropertyData CanShowConfidenceProperty = RegisterProperty<AnalyticsEventsListViewModel, bool>(x => x.CanShowConfidence);

        public bool IsAutoAnimating
        {
            get => GetValue<bool>(IsAutoAnimatingProperty);
            set => SetValue(IsAutoAnimatingProperty, value);
        }
        public int EventImageSize
        {
            get => GetValue<int>(EventImageSizeProperty);
            set => SetValue(EventImageSizeProperty, value);
        }
        public bool IsEventsOnMapViewAccessible
        {
            get => GetValue<bool>(ObjectMapAvailableProperty);
            private set => SetValue(ObjectMapAvailableProperty, value);
        }
        public bool IsClassConfidenceShown
        {
            get => GetValue<bool>(IsClassConfidenceShownProperty);
            set => SetValue(IsClassConfidenceShownProperty, value);
        }
        public bool CanShowConfidence
        {
            get => GetValue<bool>(CanShowConfidenceProperty);
            private set => SetValue(CanShowConfidenceProperty, value);
        }

        /// <summary>
        /// Both save commands are built with ExportSnapshotCommandTag, so their CanExecute state
        /// follows that security tag rather than the event argument.
        /// </summary>
        public Command<AnalyticsEventViewModel> SaveEventCommand { get; }

        public Command<AnalyticsEventViewModel> SaveGifEventCommand { get; }

        public Command<AnalyticsEventViewModel>? PlayArchiveCommand { get; set; }

        public Command? ExpandEventListCellCommand { get; set; }
        public Command ShowEventsOnMapCommand { get; }
        public EventsFilterViewModel EventsFilterViewModel
        {
            get => GetValue<EventsFilterViewModel>(EventsFilterViewModelProperty);
            private set => SetValue(EventsFilterViewModelProperty, value);
        }
        public ViewModelBase BottomViewModel
        {
            get => GetValue<ViewModelBase>(BottomViewModelProperty);
            private set => SetValue(BottomViewModelProperty, value);
        }

        /// <summary>
        /// GetDefaultView returns the default view WPF shares for this collection, so the filter
        /// set on it also applies to other controls bound directly to Events.
        /// </summary>
        public CollectionView AnalyticsEventsListView { get; }

        public EventsCollection<AnalyticsEventViewModel> Events { get; }

        public int TotalEvents
        {
            get => GetValue<int>(TotalEventsProperty);
            set => SetValue(TotalEventsProperty, value);
        }

        public bool IsEventListCellExpanded
        {
            get { return GetValue<bool>(IsEventListCellExpandedProperty); }
            set { SetValue(IsEventListCellExpandedProperty, value); }
        }

        #endregion

        #region Private properties

        private IViewModelFactory ViewModelFactory { get; }
        private IAppOptions AppOptions { get; }
        private IBackgroundTaskService BackgroundTaskService { get; }
        private IEventsOnMapFactory EventsOnMapFactory { get; }

        #endregion

        #region Constructors/destructors

        /// <summary>
        /// Every dependency is required: a null for any of them throws ArgumentNullException before
        /// any subscription is made.
        /// </summary>
        public AnalyticsEventsListViewModel(AnalyticsEventsCollection events, 
            IViewModelFactory viewModelFactory, IAppOptions appOptions,
            IBackgroundTaskService backgroundTaskService,
            IEventsOnMapFactory eventsOnMapFactory)
        {
            Events = events ?? throw new ArgumentNullException(nameof(events));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));
            BackgroundTaskService = backgroundTaskService ?? throw new ArgumentNullException(nameof(backgroundTaskService));
            EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));
            AnalyticsEventsListView = (CollectionView)CollectionViewSource.GetDefaultView(Events);

            SaveEventCommand = new Command<AnalyticsEventViewModel>(SaveEvent, null, SecurityCommandsTags.ExportSnapshotCommandTag);
            SaveGifEventCommand = new Command<AnalyticsEventViewModel>(SaveGifEvent, null, SecurityCommandsTags.ExportSnapshotCommandTag);
            ShowEventsOnMapCommand = new Command(ShowEventsOnMap);

            // The tag holds this handler through its event, which keeps this instance reachable
            // until CloseAsync removes it.
            SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTag_CanExecuteChanged;
        }

        private void EventsOnMapFactory_IsAvailableChanged(object? sender, EventArgs e)
        {
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
        }

        /// <summary>
        /// The previous dialog is destroyed first, so at most one bottom view model exists;
        /// CloseBottomViewModel is handed to the dialog so it can close itself.
        /// </summary>
        private void ShowEventsOnMap()
        {
            CloseBottomViewModel();
            BottomViewModel = EventsOnMapFactory.CreateDialog(Events, CloseBottomViewModel);
        }

        /// <summary>
        /// Safe to call when nothing is open: the destroy step is skipped on null and
        /// BottomViewModel ends up null either way.
        /// </summary>
        private void CloseBottomViewModel()
        {
            if (BottomViewModel is not null)
                UICommon.CatelViewModelHelper.Destroy(BottomViewModel);
            BottomViewModel = null;
        }

        /// <summary>
        /// Re-raising on both commands makes bound buttons re-query CanExecute when the tag's
        /// permission changes.
        /// </summary>
        private void SnapshotCommandTag_CanExecuteChanged(object? sender, EventArgs e)
        {
            SaveEventCommand.RaiseCanExecuteChanged();
            SaveGifEventCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Overrides of ViewModelBase
        /// <summary>
        /// The filter view model must exist before the predicate is installed, because the
        /// predicate dereferences EventsFilterViewModel on every evaluation.
        /// </summary>
        protected override Task InitializeAsync()
        {
            InitializeEventsFilter();

            AnalyticsEventsListView.Filter = o =>
            {
                // Items that are not AnalyticsEventViewModel are always hidden; accepted items are
                // judged by the runtime type of the wrapped Event, not by the view model type.
                if (o is not AnalyticsEventViewModel ev)
                    return false;
                return EventsFilterViewModel.IsAcceptable(ev.Event.GetType());
            };
            // The current availability is read before subscribing, so the flag is correct even if
            // IsAvailableChanged never fires.
            IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
            EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactory_IsAvailableChanged;
            ((INotifyCollectionChanged)Events).CollectionChanged += OnCollectionChanged;
            return base.InitializeAsync();
 }

        /// <summary>
        /// CanShowConfidence only goes back to false on a Reset; removals never clear it. Example:
        /// adding three events where one has a ClassConfidence sets it true, and removing that one
        /// event leaves it true until the collection is reset.
        /// </summary>
        private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                CanShowConfidence = false;

            if (e.NewItems?.Count > 0)
                foreach (var item in e.NewItems)
                    if (item is AnalyticsEventViewModel m && m.Event is not null && m.Event.ClassConfidence is not null)
                        CanShowConfidence = true;

        }

        /// <summary>
        /// Filter choices are seeded from the types already in the collection, then kept current
        /// through TypesChanged.
        /// </summary>
        private void InitializeEventsFilter()
        {
            EventsFilterViewModel = ViewModelFactory.CreateViewModel<EventsFilterViewModel>();
            EventsFilterViewModel.Refresh += EventsFilterViewModel_Refresh;
            EventsFilterViewModel.RefreshFilters(Events.GetTypesInCollection());
            Events.TypesChanged += Events_TypesChanged;
        }

        private void Events_TypesChanged(object? sender, HashSet<Type> typesInCollection)
        {
            EventsFilterViewModel.RefreshFilters(typesInCollection);
        }

        /// <summary>
        /// Refresh re-runs the filter predicate over every item in the view.
        /// </summary>
        private void EventsFilterViewModel_Refresh(object? sender, EventArgs e)
        {
            AnalyticsEventsListView.Refresh();
        }

        /// <summary>
        /// Each handler attached in the constructor or InitializeAsync is detached here, and the
        /// filter is cleared because the default view is shared with other bindings of Events.
        /// </summary>
        protected override Task CloseAsync()
        {
            SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTag_CanExecuteChanged;
            EventsFilterViewModel.Refresh -= EventsFilterViewModel_Refresh;
            Events.TypesChanged -= Events_TypesChanged;
            EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactory_IsAvailableChanged;
            ((INotifyCollectionChanged)Events).CollectionChanged -= OnCollectionChanged;
            AnalyticsEventsListView.Filter = null;
            UICommon.CatelViewModelHelper.Destroy(EventsFilterViewModel);
            // ClearEvents acts on the collection passed to the constructor, so any other holder of
            // that collection sees it emptied.
            Events.ClearEvents();
            return base.CloseAsync();
        }

        #endregion

        #region private methods

        private void SaveEvent(AnalyticsEventViewModel ev)
        {
            GetEventSaver().SaveEvent(ev);
        }

        private void SaveGifEvent(AnalyticsEventViewModel ev)
        {
            GetEventSaver().SaveGifEvent(ev);
        }

        /// <summary>
        /// A new saver is created for every save, so no state carries over between saves.
        /// </summary>
        private AnalyticsEventSaver GetEventSaver()
        {
            return new AnalyticsEventSaver(AppOptions, BackgroundTaskService);
        }

        #endregion

    }
}
