/*
 * Base view model for archive event search screens, wiring commands to a single
 * EventSearchOperation and an events collection shared with a list view model. Starting a search
 * first cancels and waits for any earlier one, resets state and clears events, then streams events
 * into abstract handlers supplied by subclasses. Events reach the collection through a task
 * factory bound to the construction-time synchronization context, and a full collection cancels
 * the search. Errors reported during a search block the finish animation trigger. InitializeAsync
 * must run before the commands are used because it creates the list and settings view models they
 * depend on.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Catel.Data;
using Catel.Logging;
using Catel.MVVM;
using Catel.Windows.Threading;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Base class for common archive events search functionality
    /// </summary>
    /// <typeparam name="TEvent">Event type</typeparam>
    public abstract class SearchViewModel<TEvent> : ViewModelBase, ISearchViewModel
        where TEvent : IServerEvent
    {
        private readonly EventsCollection<TEvent> _events;
        /// <summary>
        /// Captures the synchronization context that is current while the constructor runs, so
        /// AddEvent updates the collection on that same context whichever thread delivered the
        /// event.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory = new(TaskScheduler.FromCurrentSynchronizationContext());

        protected SearchViewModel(IEventsSearchInputDataProvider inputDataProvider, EventsCollection<TEvent> events,
            IViewModelFactory viewModelFactory)
        {
            // The dispatcher is the one for the constructing thread; reporter messages are posted
            // to it before they set SearchErrorMessage.
            Reporter = new ArchiveEventsReporter(Dispatcher.CurrentDispatcher, msg => SearchErrorMessage = msg);
            InputDataProvider = inputDataProvider ?? throw new ArgumentNullException(nameof(inputDataProvider));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _events = events ?? throw new ArgumentNullException(nameof(events));
            // One operation instance serves every search of this view model, and CloseAsync
            // disposes it.
            SearchOperation = new EventSearchOperation<TEvent>(inputDataProvider);

            StartSearchCommand = new Command(() =>
            {
                // The command returns at once; StartReceivingEventsAsync runs in the background,
                // and TaskWatcher observes its failures.
                TaskWatcher.Watch(StartReceivingEventsAsync(), "StartReceiving failed!");
            }, CanStartSearch);

            StopSearchCommand = new Command(CancelSearch);
            NextEventsCommand = new Command(GetNewEvents);
            SuspendEventsCommand = new Command(SearchPause);
            PlayEventArchiveCommand = new Command<TEvent>(x =>
            {
                TaskWatcher.Watch(PlayEventArchiveAsync(x), "PlayArchive failed!");
            });
            ClearEventsCommand = new Command(ClearEvents, CanClearEvents);
            ExpandVideoCellCommand = new Command(ChangeVideoCellExpand, CanChangeVideoCellExpand);
            ExpandEventListCellCommand = new Command(ChangeEventListCellExpand);
        }

        #region IsSearchingAtMoment property

        /// <summary>
        /// Registered Catel property definition for the <see cref="IsSearchingAtMoment"/> property.
        /// </summary>
        public static readonly PropertyData IsSearchingAtMomentProperty = RegisterProperty(
            nameof(IsSearchingAtMoment),
            typeof(bool), false);

        /// <summary>
        /// Gets or sets the IsSearchingAtMoment value.
        /// </summary>
        public bool IsSearchingAtMoment
        {
            // Set to true when a receive starts and back to false when it ends; OnPropertyChanged
            // reacts to both changes.
            get => GetValue<bool>(IsSearchingAtMomentProperty);
            private set => SetValue(IsSearchingAtMomentProperty, value);
        }

        #endregion

        #region SearchErrorMessage property

        /// <summary>
        /// Registered Catel property definition for the <see cref="SearchErrorMessage"/> property.
        /// </summary>
        public static readonly PropertyData SearchErrorMessageProperty = RegisterProperty(
            nameof(SearchErrorMessage),
            typeof(string));

        /// <summary>
        /// Gets or sets the SearchErrorMessage value.
        /// </summary>
        public string? SearchErrorMessage
        {
            get => GetValue<string?>(SearchErrorMessageProperty);
            protected set => SetValue(SearchErrorMessageProperty, value);
        }

        #endregion

        #region IsSearchingFirstTime property

        /// <summary>
        /// Registered Catel property definition for the <see cref="IsSearchingFirstTime"/> property.
        /// </summary>
        public static readonly PropertyData IsSearchingFirstTimeProperty = RegisterProperty(
            nameof(IsSearchingFirstTime),
            typeof(bool), true);

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public bool IsSearchingFirstTime
        {
            // Starts as true and, within this class, is only set to false, on the first change of
            // IsSearchingAtMoment to true.
            get => GetValue<bool>(IsSearchingFirstTimeProperty);
            set => SetValue(IsSearchingFirstTimeProperty, value);
        }

        #endregion

        #region EventSearchVideoViewModel property

        /// <summary>
        /// Registered Catel property definition for the <see cref="EventSearchVideoViewModel"/> property.
        /// </summary>
        public static readonly PropertyData EventSearchVideoViewModelProperty = RegisterProperty(
            nameof(EventSearchVideoViewModel),
            typeof(EventSearchVideoViewModel));

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public EventSearchVideoViewModel? EventSearchVideoViewModel
        {
            get => GetValue<EventSearchVideoViewModel?>(EventSearchVideoViewModelProperty);
            protected set => SetValue(EventSearchVideoViewModelProperty, value);
        }

        #endregion

        #region InputDataProvider property

        /// <summary>
        /// Registered Catel property definition for the <see cref="InputDataProvider"/> property.
        /// </summary>
        public static readonly PropertyData InputDataProviderProperty = RegisterProperty(
            nameof(InputDataProvider),
            typeof(IEventsSearchInputDataProvider));

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        [Model]
        protected IEventsSearchInputDataProvider InputDataProvider
        {
            get => GetValue<IEventsSearchInputDataProvider>(InputDataProviderProperty);
            private set => SetValue(InputDataProviderProperty, value);
        }

        #endregion

        #region IsVideoCellExpanded property

        /// <summary>
        /// Registered Catel property definition for the <see cref="IsVideoCellExpanded"/> property.
        /// </summary>
        public static readonly PropertyData IsVideoCellExpandedProperty = RegisterProperty(
            nameof(IsVideoCellExpanded),
            typeof(bool));

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public bool IsVideoCellExpanded
        {
            get => GetValue<bool>(IsVideoCellExpandedProperty);
            private set => SetValue(IsVideoCellExpandedProperty, value);
        }

        #endregion

        #region IsEventListCellExpanded property

        /// <summary>
        /// Registered Catel property definition for the <see cref="IsEventListCellExpanded"/> property.
        /// </summary>
        public static readonly PropertyData IsEventListCellExpandedProperty = RegisterProperty(
            nameof(IsEventListCellExpanded),
            typeof(bool));

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public bool IsEventListCellExpanded
        {
            get => GetValue<bool>(IsEventListCellExpandedProperty);
            private set => SetValue(IsEventListCellExpandedProperty, value);
        }

        #endregion

        #region MaxCountEvent property

        /// <summary>
        /// Registered Catel property definition for the <see cref="MaxCountEvent"/> property.
        /// </summary>
        public static readonly PropertyData MaxCountEventProperty = RegisterProperty(
            nameof(MaxCountEvent),
            typeof(bool), false);

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public bool MaxCountEvent
        {
            // Becomes true when the events collection refuses an event, and ClearEvents resets it
            // to false.
            get => GetValue<bool>(MaxCountEventProperty);
            private set => SetValue(MaxCountEventProperty, value);
        }

        #endregion

        #region SearchSettings property

        /// <summary>
        /// Registered Catel property definition for the <see cref="SearchSettingsViewModel"/> property.
        /// </summary>
        public static readonly PropertyData SearchSettingsProperty = RegisterProperty(
            nameof(SearchSettingsViewModel),
            typeof(SearchSettingsViewModel));

        /// <summary>
        /// Gets or sets the SearchSettingsViewModel value.
        /// </summary>
        public SearchSettingsViewModel SearchSettingsViewModel
        {
            get => GetValue<SearchSettingsViewModel>(SearchSettingsProperty);
            private set => SetValue(SearchSettingsProperty, value);
        }

        #endregion

        #region EventsListViewModel property

        /// <summary>
        /// Registered Catel property definition for the <see cref="EventsListViewModel"/> property.
        /// </summary>
        public static readonly PropertyData EventsListViewModelProperty = RegisterProperty(
            nameof(EventsListViewModel),
            typeof(IEventsListViewModel<TEvent>));

        /// <summary>
        /// Gets or sets the Value value.
        /// </summary>
        public IEventsListViewModel<TEvent>? EventsListViewModel
        {
            get => GetValue<IEventsListViewModel<TEvent>?>(EventsListViewModelProperty);
            private set => SetValue(EventsListViewModelProperty, value);
        }

        #endregion

        #region SearchFinishedAnimationTrigger property

        /// <summary>
        /// Registered Catel property definition for the <see cref="SearchFinishedAnimationTrigger"/> property.
        /// </summary>
        public static readonly PropertyData SearchFinishedTriggerAimationProperty = RegisterProperty(
            nameof(SearchFinishedAnimationTrigger),
            typeof(bool));

        /// <summary>
        /// Gets or sets the SearchFinishedAnimationTrigger value.
        /// </summary>
        public bool SearchFinishedAnimationTrigger
        {
            // Reset to false before each search and on deactivation; set after a search ends to
            // true only if the reporter saw no errors.
            get => GetValue<bool>(SearchFinishedTriggerAimationProperty);
            set => SetValue(SearchFinishedTriggerAimationProperty, value);
        }

        #endregion

        public virtual Task DeactivateAsync()
        {
            // Cancellation of the running search is returned as the task; loaded events are kept,
            // unlike BeforeSearch, which clears them.
            SearchFinishedAnimationTrigger = false;
            SearchErrorMessage = null;
            CloseVideoViewModel();

            return CancelReceivingAsync();
        }

        /// <summary>
        /// Start search Command
        /// </summary>
        public Command StartSearchCommand { get; }

        /// <summary>
        /// Stop search Command
        /// </summary>
        public Command StopSearchCommand { get; }

        /// <summary>
        /// Get next events Command
        /// </summary>
        public Command NextEventsCommand { get; }

        /// <summary>
        /// Suspend getting events Command
        /// </summary>
        public Command SuspendEventsCommand { get; }

        /// <summary>
        /// Clear events Command
        /// </summary>
        public Command ClearEventsCommand { get; }

        private EventSearchOperation<TEvent> SearchOperation { get; }

        /// <summary>
        /// Instant play archive Command
        /// </summary>
        public Command<TEvent> PlayEventArchiveCommand { get; }

        /// <summary>
        /// Expand video cell Command
        /// </summary>
        public Command ExpandVideoCellCommand { get; }

        /// <summary>
        /// Expand event list cell Command
        /// </summary>
        public Command ExpandEventListCellCommand { get; }

        public abstract Task ActivateAsync();

        protected abstract IEventsListViewModel<TEvent> CreateEventsListViewModel(
            EventsCollection<TEvent> events);

        protected abstract DateTime GetEventPlayTimestamp(TEvent @event);

        protected abstract SearchSettingsViewModel CreateSettingsViewModel();

        public abstract Command<IServerChannel> GetChannelConnectCommand();

        public abstract Command<IServerChannel> GetChannelDisconnectCommand();

        protected IViewModelFactory ViewModelFactory { get; }

        protected abstract void OnEventArrived(TEvent ev);

        protected abstract IArchiveEventsStream<TEvent> CreateStream();

        protected ArchiveEventsReporter Reporter { get; }

        protected override async Task InitializeAsync()
        {
            // The list view model is created and initialized before the settings view model;
            // continuations stay on the UI context so these property sets happen there.
            EventsListViewModel = CreateEventsListViewModel(_events);

            EventsListViewModel.ExpandEventListCellCommand = ExpandEventListCellCommand;
            ((INotifyCollectionChanged)EventsListViewModel.Events).CollectionChanged += SearchViewModel_CollectionChanged;

            await EventsListViewModel.InitializeViewModelAsync().ConfigureAwait(true);

            SearchSettingsViewModel = CreateSettingsViewModel();
            // Forwards changes of the settings' HasErrors to StartSearchCommand so its enabled
            // state follows validation.
            SearchSettingsViewModel.PropertyChanged += SearchSettingsViewModel_PropertyChanged;

            await SearchSettingsViewModel.InitializeViewModelAsync().ConfigureAwait(true);

            // Only after this point are EventsListViewModel and SearchSettingsViewModel available
            // to the commands and handlers.
            await base.InitializeAsync().ConfigureAwait(false);
        }

        private void SearchViewModel_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Collapses the list cell whenever the list becomes empty, for example after
            // ClearEvents at the start of a new search.
            if (EventsListViewModel == null || EventsListViewModel.Events.Count == 0)
            {
                IsEventListCellExpanded = false;
            }
        }

        private void SearchSettingsViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors")
            {
                StartSearchCommand?.RaiseCanExecuteChanged();
            }
        }

        private void OnEventCountArrived(int count)
        {
            if (EventsListViewModel != null)
            {
                // Receives the total from a countable stream before any event is delivered;
                // StartReceivingEventsAsync sets it to zero beforehand.
                EventsListViewModel.TotalEvents = count;
            }
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == "IsSearchingAtMoment")
            {
                if (IsSearchingAtMoment)
                {
                    IsSearchingFirstTime = false;
                }
                else
                {
                    // Runs when a search ends, including after a failure or cancellation, because
                    // ReceiveEventsAsync clears the flag in its finally block.
                    CallSearchTrigger();
                }
            }

            if (e.PropertyName == nameof(IsEventListCellExpanded))
            {
                // Keeps the list view model's own flag in step; this assumes InitializeAsync has
                // already created the list view model.
                EventsListViewModel!.IsEventListCellExpanded = IsEventListCellExpanded;
            }
        }

        private void CallSearchTrigger()
        {
            SearchFinishedAnimationTrigger = !Reporter.HasErrors;
        }

        /// <summary>
        /// Instant archive video playing
        /// </summary>
        /// <param name="event">Event data</param>
        /// <returns>When task completes</returns>
        protected virtual Task PlayEventArchiveAsync(TEvent @event)
        {
            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }

            // The event's Source is passed to the video view model as the marker, with a timestamp
            // chosen by the subclass.
            var marker = @event.Source;

            var eventTimestamp = GetEventPlayTimestamp(@event);

            // The list cell is collapsed before playback starts.
            IsEventListCellExpanded = false;

            return EventSearchVideoViewModel!.PlayEventArchiveAsync(marker, eventTimestamp);
        }

        private bool CanStartSearch()
        {
            // Depends on SearchSettingsViewModel having been created in InitializeAsync; starting
            // is blocked while an earlier search is being waited on or either view model has
            // validation errors.
            return SearchOperation.CanStart && !HasErrors && !SearchSettingsViewModel.HasErrors;
        }

        private bool CanClearEvents()
        {
            return EventsListViewModel != null && EventsListViewModel.Events.Count > 0;
        }

        private void ClearEvents()
        {
            _events.ClearEvents();
            MaxCountEvent = false;
        }

        private async Task ReceiveEventsAsync()
        {
            // State is reset before IsSearchingAtMoment becomes true, so the error message,
            // reporter flag and event list from the last search are gone when the new one starts.
            BeforeSearch();
            try
            {
                IsSearchingAtMoment = true;
                var archiveEventsStream = CreateStream();
                // Continuations resume on the UI context so the property changes in the finally
                // block happen there.
                await SearchOperation.SearchAsync(archiveEventsStream, Reporter, OnEventArrived, OnEventCountArrived).ConfigureAwait(true);
            }
            catch (ChannelLimitException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Channel limit and cancellation exceptions end the search without logging; any
                // other exception is logged and the search still ends normally.
                LogManager.GetCurrentClassLogger().Error(ex);
            }
            finally
            {
                IsSearchingAtMoment = false;
                // Disposes this search's lifetime and gate even after a normal finish, so a later
                // pause or resume affects nothing.
                CancelSearch();
            }
        }

        private void GetNewEvents()
        {
            SearchOperation?.ResumeSearch();
        }

        private void SearchPause()
        {
            SearchOperation?.PauseSearch();
        }

        protected virtual void BeforeSearch()
        {
            ResetSearchState();
        }

        protected void AddEvent(TEvent ev)
        {
            // The returned task is not awaited; AddEvent returns at once, and the add and the
            // limit check happen later on the captured context.
            _uiTaskFactory.StartNew(() =>
            {
                // A false result means the collection refused the event; the search is stopped so
                // no more events are pulled, and MaxCountEvent tells the view why.
                if (!_events.AddEvent(ev))
                {
                    MaxCountEvent = true;
                    CancelSearch();
                }
            });
        }

        protected void CancelSearch()
        {
            SearchOperation.Cancel();
        }

        protected async Task CancelReceivingAsync()
        {
            // Cancel current search & wait if it is in progress
            CancelSearch();

            // Waits for the receive loop to exit before the command state is refreshed, since
            // CanStart is false for the whole wait.
            await SearchOperation.WaitCanceledAsync().ConfigureAwait(false);

            // once everything is closed, let's update the UI
            StartSearchCommand.RaiseCanExecuteChanged();
        }

        private void ChangeVideoCellExpand()
        {
            IsVideoCellExpanded = !IsVideoCellExpanded;
        }

        private bool CanChangeVideoCellExpand()
        {
            if (IsVideoCellExpanded)
            {
                return true;
            }

            // Collapsing is always allowed, but expanding needs a video view model that is not
            // empty; with no video view model, for example, this returns false.
            return !(EventSearchVideoViewModel?.IsEmpty ?? true);
        }

        private void ChangeEventListCellExpand()
        {
            IsEventListCellExpanded = !IsEventListCellExpanded;
        }

        private async Task StartReceivingEventsAsync()
        {
            if (EventsListViewModel != null)
            {
                EventsListViewModel.TotalEvents = 0;
            }

            // Any earlier search is cancelled and fully finished before the new receive starts, so
            // two loops never feed the same collection.
            await CancelReceivingAsync().ConfigureAwait(true);
            TaskWatcher.Watch(ReceiveEventsAsync(), "Receive events failed!");
        }

        private void ResetSearchState()
        {
            Reporter.Reset();
            SearchFinishedAnimationTrigger = false;
            SearchErrorMessage = null;
            ClearEvents();
        }

        protected override async Task CloseAsync()
        {
            // Cancels and waits first so no more events arrive while the child view models are
            // torn down.
            await CancelReceivingAsync().ConfigureAwait(true);

            _events.ClearEvents();
            if (EventsListViewModel != null)
            {
                ((INotifyCollectionChanged)EventsListViewModel.Events).CollectionChanged -= SearchViewModel_CollectionChanged;
                CatelViewModelHelper.Destroy(EventsListViewModel);
                EventsListViewModel = null;
            }

            CloseVideoViewModel();

            if (SearchSettingsViewModel != null)
            {
                SearchSettingsViewModel.PropertyChanged -= SearchSettingsViewModel_PropertyChanged;
                CatelViewModelHelper.Destroy(SearchSettingsViewModel);
                SearchSettingsViewModel = null!;
            }

            // Disposed last, after every path that could cancel or wait on it has run.
            SearchOperation.Dispose();

            await base.CloseAsync().ConfigureAwait(false);
        }

        private void CloseVideoViewModel()
        {
            var vm = EventSearchVideoViewModel;
            if (vm == null)
            {
                return;
            }

            CatelViewModelHelper.Destroy(vm);
            EventSearchVideoViewModel = null;
        }

        /// <summary>
        /// Implementation of error reporter for search operation
        /// </summary>
        protected class ArchiveEventsReporter : IArchiveEventsReceiverReporter
        {
            private readonly Dispatcher _dispatcher;
            private readonly Action<string> _setError;

            /// <summary>
            /// Set on the calling thread at once, so CallSearchTrigger can read it even before the
            /// posted message has reached SearchErrorMessage.
            /// </summary>
            public bool HasErrors { get; private set; }

            public ArchiveEventsReporter(Dispatcher dispatcher, Action<string> setError)
            {
                _dispatcher = dispatcher;
                _setError = setError;
            }

            public void Reset()
            {
                // Called only from ResetSearchState, so errors from one search do not block the
                // finish trigger of the next.
                HasErrors = false;
            }

            /// <summary>
            /// There are no disks by request time range and markers
            /// </summary>
            public void ReportNoDisks()
            {
                HasErrors = true;
                // The flag is set synchronously while the localized message is delivered through
                // the dispatcher, which is only needed when the report comes from another thread.
                _dispatcher.BeginInvokeIfRequired(_setError, Global.Language.ServerHasNotAnyDisk);
            }

            /// <summary>
            /// Too many opened archive streams on server
            /// </summary>
            public void ReportConnectionsLimit()
            {
                HasErrors = true;
                _dispatcher.BeginInvokeIfRequired(_setError, Global.Language.ArchiveConnectionsLimit);
            }

            public void ReportServerDisconnected()
            {
                HasErrors = true;
                _dispatcher.BeginInvokeIfRequired(_setError, Global.Language.ServerDisconnectedWhileSearching);
            }
        }
    }
}
