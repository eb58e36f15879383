/*
 * Searches class-counting alarm events across the servers that own the user's selected conditions,
 * and pages the results into Events for display. Selected conditions are grouped by server into
 * ServerConditions; SearchAsync gathers every matching event id from each server, then hands the
 * id list to a Pagination that calls LoadEventsAsync to fetch and build view models page by page.
 * On initialization the same grouping is used to ask each server for its edge event, which sets
 * the calendar's valid date range and triggers validation. Each search gets its own Lifetime
 * linked to the view model's _lifeTime, so StopSearch ends one search while Close tears down
 * everything. The condition list follows the provider's collection through
 * ConditionsWrapperOnCollectionChanged until Close unsubscribes.
 */
namespace TelreRex.MultiCamera.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Catel.Data;
    using Catel.MVVM;
    using Client;
    using Client.Models.Analytics;
    using Client.SDK;
    using Client.SDK.Events;
    using Client.SDK.Reports;
    using EventContext = Client.Models.Analytics.EventContext;
    using Client.ViewModels;
    using EventFeed.Common;
    using EventFeed.ViewModels;
    using UICommon;
    using Lifetime = UICommon.Lifetime;

    [ValidateModel(typeof(ClassCountingViewModelValidator))]
    public class FindClassCountingAlarmEventsViewModel : ClassCountingViewModelBase
    {
        #region Поля fields

        /// <summary>
        /// Exposed as the read-only event list; the constructor also takes its default collection
        /// view, and the type-change event from it drives the object filter.
        /// </summary>
        public MultiCameraEventsCollection Events { get; } = new MultiCameraEventsCollection();

        /// <summary>
        /// Lives for the whole view model; Close disposes it, and every search token and the
        /// next-page loading are tied to its token.
        /// </summary>
        private readonly Lifetime _lifeTime = new Lifetime();

        /// <summary>
        /// Page size passed to Pagination together with FirstRequestPageCount; how they are split
        /// into requests is decided by Pagination.
        /// </summary>
        private int RequestDataSize { get; } = 10;

        private int FirstRequestPageCount { get; } = 5;

        private readonly INotifyCollectionChanged _conditionsWrapper;

        public event EventHandler CloseViewModel;

        private Pagination<string> Pagination { get; set; }

        /// <summary>
        /// Pairs of a server's condition service and the ids of the selected conditions on that
        /// server. It holds a deferred LINQ query, so it is re-evaluated on each enumeration, and
        /// both LoadAnalyticsValidDaysAsync and SearchAsync overwrite it.
        /// </summary>
        private IEnumerable<(IServerConditions, List<string>)> ServerConditions { get; set; }

        /// <summary>
        /// Replaced by CreateToken at the start of each search; it is null until the first search
        /// runs.
        /// </summary>
        private Lifetime CancelOperation { get; set; }

        #endregion

        private IClassCountingConditionProvider ClassCountingConditionProvider { get; }

        /// <summary>
        /// Recounted on each read; UpdateChannelsCount raises a change for it because nothing else
        /// notifies the view when a Selected flag flips.
        /// </summary>
        public int SelectedConditionsCount => AllConditions?.Count(x => x.Selected) ?? 0;

        private static DateTime MinDate => DateTime.MinValue;

        /// <summary>
        /// Today at midnight, used as the upper end of the valid calendar range and of the
        /// edge-event request.
        /// </summary>
        private static DateTime MaxDate => DateTime.Now.Date;

        #region Методы methods

        /// <summary>
        /// Change callback registered on SortDirectionProperty: a new non-null direction reruns the
        /// search, because the direction is part of the server request and result order.
        /// </summary>
        private static void OnSortDirectionChanged(FindClassCountingAlarmEventsViewModel viewModel, AdvancedPropertyChangedEventArgs e)
        {
            if (viewModel.CanStartSearch() && e.NewValue != null)
            {
                TaskWatcher.Watch(viewModel.SearchEventsAsync(), "Search events failed!");
            }
        }

        #endregion

        public FindClassCountingAlarmEventsViewModel(IClassCountingConditionProvider classCountingConditionProvider, IViewModelFactory viewModelFactory, IEventsOnMapFactory eventsOnMapFactory, IAnalyticsEventsFactory analyticsEventsFactory) : base(viewModelFactory, analyticsEventsFactory, eventsOnMapFactory)
        {
            ClassCountingConditionProvider = classCountingConditionProvider ?? throw new ArgumentNullException(nameof(classCountingConditionProvider));

            // The shared default view of Events, so sorting or filtering set on it applies to
            // every binding that uses that default view.
            AnalyticsEventsListView = (CollectionView)CollectionViewSource.GetDefaultView(Events);

            CloseCommand = new Command(Close);
            // The search runs fire-and-forget under TaskWatcher; CanStartSearch gates the command
            // while a search is running or validation has errors.
            StartCommand = new Command(() => { TaskWatcher.Watch(SearchEventsAsync(), "Search events failed!"); }, CanStartSearch);
            StopCommand = new Command(StopSearch);
            SelectChannelCommand = new Command<ClassCountingConditionViewModel>(SelectChannel);
            GetNextEventsCommand = new Command(() => { TaskWatcher.Watch(GetNextEventsAsync(), "Get next events failed!"); });

            // Every condition from the provider starts selected, so the first search covers all of
            // them.
            AllConditions = new ObservableCollection<ClassCountingConditionViewModel>();
            foreach (var conditionBase in ClassCountingConditionProvider.AllConditions)
            {
                var vM = ViewModelFactory.CreateViewModel<ClassCountingConditionViewModel>(conditionBase);
                vM.Selected = true;
                AllConditions.Add(vM);
            }

            // Kept as a field so Close can detach the same handler from the same collection.
            _conditionsWrapper = ClassCountingConditionProvider.AllConditions;
            _conditionsWrapper.CollectionChanged += ConditionsWrapperOnCollectionChanged;
            SortDirection = ListSortDirection.Descending;
            Events.ObjectTypesChanged += Events_TypesChanged;
            // Turning off deferred validation makes HasErrors reflect validation right away, which
            // CanStartSearch relies on.
            DeferValidationUntilFirstSaveCall = false;
        }

        /// <summary>
        /// Toggles one condition but never lets the selection become empty: with only A selected,
        /// clicking A sets it false, the count drops to 0 and StaySelection puts it back to true.
        /// </summary>
        private void SelectChannel(ClassCountingConditionViewModel condition)
        {
            InverseSelection(condition);
            
            if (SelectedConditionsCount == 0)
                StaySelection(condition);

            UpdateChannelsCount();
        }

        private void Events_TypesChanged(object sender, HashSet<Type> typesInCollection) => ObjectsFilterViewModel.RefreshFilters(typesInCollection);

        private static void StaySelection(ClassCountingConditionViewModel condition) => condition.Selected = true;

        private static void InverseSelection(ClassCountingConditionViewModel condition) => condition.Selected = !condition.Selected;

        private void UpdateChannelsCount() => RaisePropertyChanged(nameof(SelectedConditionsCount));

        #region Обработка ошибок error handling

        private void CleanError() => Error = string.Empty;

        /// <summary>
        /// True only when the current search's Lifetime token reports cancellation;
        /// SearchEventsAsync uses it to suppress errors caused by stopping.
        /// </summary>
        private bool IsOperationCancelled => CancelOperation?.Token.IsCancellationRequested == true;

        /// <summary>
        /// Shows the exception text, falling back to a fixed message when the exception has none.
        /// </summary>
        private void SetError(Exception ex) => Error = ex.Message ?? "Произошла непредвиденная ошибка.";

        #endregion Обработка ошибок error handling

        private bool CanStartSearch() => !IsSearching && !HasErrors;

        #region OnDataContextChanged

        /// <summary>
        /// The filter is primed with the object types already in Events before the date range is
        /// loaded.
        /// </summary>
        protected override Task InitializeAsync()
        {
            ObjectsFilterViewModel.InitializeAllFilters(new BlockEventFilter(), Events.GetObjectTypesInCollection());

            // Started without awaiting, so base initialization continues while the dates load.
            // Before any search CancelOperation is null, so the load runs with
            // CancellationToken.None.
            LoadAnalyticsValidDaysAsync(CancelOperation?.Token ?? CancellationToken.None);
            return base.InitializeAsync();
        }

        private async Task LoadAnalyticsValidDaysAsync(CancellationToken cancellationToken)
        {
            // Groups the selected conditions by their server. Example: A and B on server S1 and C
            // on S2 give S1 → [A, B] and S2 → [C].
            var selectedConditions = AllConditions
                .Where(x => x.Selected)
                .Select(x => new { Server = x.ClassCountingCondition.Server, Condition = x.ClassCountingCondition });

            var dictionary = new Dictionary<IServer, List<ClassCountingCondition>>();

            foreach (var selected in selectedConditions)
            {
                if (dictionary.ContainsKey(selected.Server))
                {
                    dictionary[selected.Server].Add(selected.Condition);
                }
                else
                {
                    dictionary.Add(selected.Server, new List<ClassCountingCondition> { selected.Condition });
                }
            }

            // Servers whose Analytics or ServerConditions is null are dropped, so their conditions
            // are not queried; in the example, if S2 has no analytics only (S1 conditions, [A.ID,
            // B.ID]) remains.
            ServerConditions = dictionary
                .Keys
                .Where(x => x.Analytics != null && x.Analytics.ServerConditions != null)
                .Select(x => (x.Analytics.ServerConditions, dictionary[x].Select(y => y.ID).ToList()));

            // Passing true asks for the earliest date across all servers' edge events; the range
            // then runs from that date to today.
            var actualMinDate = await GetAnalyticsDateAsync(true, ServerConditions, cancellationToken).ConfigureAwait(false);

            ActualDates = new CalendarDateRange(actualMinDate, MaxDate);

            UpdateValidDates();
        }

        /// <summary>
        /// For each server, fetches one edge event id, loads the events for those ids, and returns
        /// the minimum date when isFirst is true or the maximum otherwise. Any failure, including
        /// an empty result where Min or Max throws, returns MinDate or MaxDate instead, so the
        /// range never fails to load.
        /// </summary>
        private async Task<DateTime> GetAnalyticsDateAsync(bool isFirst, IEnumerable<(IServerConditions, List<string>)> conditions, CancellationToken cancellationToken)
        {
            try
            {
                var events = new List<AnalyticsEvent>();

                foreach (var (serverConditions, conditionIds) in conditions)
                {
                    var eventIds = await FindEdgeAlarmEventAsync(serverConditions, conditionIds, cancellationToken);
                    var analyticsEvents = await serverConditions.GetAlarmEventsAsync(new GetEventsRequest(eventIds, false), cancellationToken);
                    events.AddRange(analyticsEvents);
                }

                // Only the calendar date is kept, dropping the time of day, and null events are
                // skipped.
                var dates = events.Where(x => x != null).Select(x => x.Timestamp.Date).ToList();
                return isFirst ? dates.Min() : dates.Max();

            }
            catch
            {
                return isFirst ? MinDate : MaxDate;
            }
        }

        /// <summary>
        /// Does nothing until AllConditions exists; otherwise it publishes ActualDates as the only
        /// valid interval and forces revalidation so the time fields are checked against it.
        /// </summary>
        private void UpdateValidDates()
        {
            if (AllConditions == null)
                return;

            CalendarValidIntervals = new[] { ActualDates };
            Validate(true);
        }

        #region EventMethods

        private CalendarDateRange ActualDates { get; set; }

        #endregion

        /// <summary>
        /// Each call replaces CancelOperation with a fresh Lifetime and links its token with
        /// _lifeTime's, so the returned source cancels when either one does. The caller owns and
        /// disposes the linked source.
        /// </summary>
        private CancellationTokenSource CreateToken()
        {
            CancelOperation = new Lifetime();
            return CancellationTokenSource.CreateLinkedTokenSource(_lifeTime.Token, CancelOperation.Token);
        }

        /// <summary>
        /// Clears the error and the previous results before searching, and always resets
        /// IsSearching in finally, even after a failure or a stop.
        /// </summary>
        private async Task SearchEventsAsync()
        {
            IsSearching = true;
            CleanError();
            Events.ClearEvents();

            try
            {
                using (var cancellation = CreateToken())
                {
                    // Stays on the captured context because the search updates bound properties
                    // and Events.
                    await SearchAsync(cancellation.Token).ConfigureAwait(true);
                }
            }
            catch (Exception e)
            {
                // An exception after StopSearch is not shown if the current token reports
                // cancellation; other failures go to Error.
                if (!IsOperationCancelled)
                {
                    SetError(e);
                }
            }
            finally
            {
                IsSearching = false;
            }
        }

        /// <summary>
        /// Collects the event ids from every server in ServerConditions order into one list; each
        /// server's ids keep the order that server returned.
        /// </summary>
        private async Task<List<string>> GetAllAlarmEventsAsync(IEnumerable<(IServerConditions, List<string>)> conditions, CancellationToken cancellationToken)
        {
            var traces = new List<string>();

            foreach (var (serverConditions, conditionIds) in conditions)
            {
                var alarmEventIds = await FindAlarmEventsAsync(serverConditions, conditionIds, cancellationToken);

                foreach (var trace in alarmEventIds)
                {
                    traces.Add(trace);
                }
            }

            return traces;
        }

        /// <summary>
        /// Asks for all matching events in the user's time window with pictures, ordered the way
        /// SortDirection says.
        /// </summary>
        private Task<IReadOnlyList<string>> FindAlarmEventsAsync(IServerConditions serverConditions, IReadOnlyList<string> conditions, CancellationToken cancellationToken)
        {
            var request = new ClassCountingEventsFilterRequest
            {
                Conditions = conditions,
                WithPictures = true,
                StartTime = StartTime.AsUnspecified(),
                EndTime = EndTime.AsUnspecified(),
                OrderByDescending = SortDirection == ListSortDirection.Descending
            };

            return serverConditions.FindAlarmEventsAsync(request, cancellationToken);
        }

        /// <summary>
        /// Requests a single event id over the whole date range with no pictures. The order flag is
        /// inverted compared with FindAlarmEventsAsync: with the default Descending sort it asks
        /// for ascending order.
        /// </summary>
        private Task<IReadOnlyList<string>> FindEdgeAlarmEventAsync(IServerConditions serverConditions, IReadOnlyList<string> conditions, CancellationToken cancellationToken)
        {
            var request = new ClassCountingEventsFilterRequest
            {
                Conditions = conditions,
                WithPictures = false,
                StartTime = MinDate.AsUnspecified(),
                EndTime = MaxDate.AsUnspecified(),
                Count = 1,
                OrderByDescending = SortDirection == ListSortDirection.Ascending
            };

            return serverConditions.FindAlarmEventsAsync(request, cancellationToken);
        }

        /// <summary>
        /// IsSearchFinished is false while this runs and true once it ends, even when it throws.
        /// </summary>
        private async Task SearchAsync(CancellationToken cancellationToken)
        {
            IsSearchFinished = false;

            try
            {
                // Builds the same server grouping as LoadAnalyticsValidDaysAsync, so selection
                // changes made since initialization are taken into account.
                var selectedConditions = AllConditions
                    .Where(x => x.Selected)
                    .Select(x => new { Server = x.ClassCountingCondition.Server, Condition = x.ClassCountingCondition });

                var dictionary = new Dictionary<IServer, List<ClassCountingCondition>>();

                foreach (var selected in selectedConditions)
                {
                    if (dictionary.ContainsKey(selected.Server))
                    {
                        dictionary[selected.Server].Add(selected.Condition);
                    }
                    else
                    {
                        dictionary.Add(selected.Server, new List<ClassCountingCondition> { selected.Condition });
                    }
                }

                ServerConditions = dictionary
                    .Keys
                    .Where(x => x.Analytics != null && x.Analytics.ServerConditions != null)
                    .Select(x => (x.Analytics.ServerConditions, dictionary[x].Select(y => y.ID).ToList()));

                var traces = await GetAllAlarmEventsAsync(ServerConditions, cancellationToken).ConfigureAwait(true);

                // The total is the number of ids found on all servers, set before any page of
                // events is loaded.
                TotalCount = traces.Count;

                // Pagination keeps the full id list and calls LoadEventsAsync with slices of it;
                // the first batch is loaded here and later batches through GetNextEventsCommand.
                Pagination = new Pagination<string>(LoadEventsAsync, FirstRequestPageCount, RequestDataSize, traces);

                await Pagination
                    .GetFirstEventsAsync(cancellationToken)
                    .ConfigureAwait(true);
            }
            finally
            {
                IsSearchFinished = true;
            }
        }

        /// <summary>
        /// Uses the view model's lifetime token rather than the search token, so StopSearch does
        /// not cancel loading of further pages; before any search Pagination is null and no task is
        /// returned.
        /// </summary>
        private Task GetNextEventsAsync() => Pagination?.GetNextEventsAsync(_lifeTime.Token);

        /// <summary>
        /// Starts one request per server in ServerConditions, each with the same id list.
        /// </summary>
        private IEnumerable<Task<List<AnalyticsEventViewModel>>> GetEventsPart(GetEventsRequest request, CancellationToken cancellationToken) =>
            ServerConditions.Select(x => GetEventsAsync(x.Item1, request, cancellationToken));

        private async Task<List<AnalyticsEventViewModel>> GetEventsAsync(IServerConditions serverConditions, GetEventsRequest request, CancellationToken cancellationToken)
        {
            var eventsResponse = await serverConditions.GetAlarmEventsAsync(request, cancellationToken).ConfigureAwait(false);

            // Each server's batch is ordered newest first by timestamp, whatever SortDirection is.
            return await CreateEventsAsync(eventsResponse.OrderByDescending(x => x.Timestamp).ToList(), serverConditions, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a view model for each event. After each class-counting alarm it appends view
        /// models for the alarm's notify events, so each alarm is directly followed by its notify
        /// events.
        /// </summary>
        private async Task<List<AnalyticsEventViewModel>> CreateEventsAsync(IReadOnlyList<AnalyticsEvent> eventsResponse, IServerConditions serverConditions, CancellationToken cancellationToken)
        {
            var events = new List<AnalyticsEventViewModel>();

            foreach (var ev in eventsResponse)
            {
                var eventViewModel = await AnalyticsEventsFactory
                    .GetEventViewModelAsync(ev, EventContext.ArchiveRestrict, cancellationToken)
                    .ConfigureAwait(true);

                events.Add(eventViewModel);

                if (ev is ClassCountingAlarmEvent classAlarm)
                {
                    var notifyClassEvents = await serverConditions
                        .GetNotifyEventsConditionAsync(new GetEventsRequest(classAlarm.NotifyEvents, true), cancellationToken)
                        .ToListAsync(cancellationToken);

                    foreach (var notifyClassEvent in notifyClassEvents)
                    {
                        var notifyEventViewModel = await AnalyticsEventsFactory.GetEventViewModelAsync(notifyClassEvent, EventContext.ArchiveRestrict, cancellationToken);
                        if (notifyEventViewModel is ClassCountingNotifyEventViewModel classNotifyEvents)
                        {
                            // The order matters: the notify event's own ID is saved into EventId
                            // first, then Event.ID is overwritten with the parent alarm view
                            // model's ID, tying the notify row to its alarm.
                            classNotifyEvents.EventId = notifyEventViewModel.Event.ID;
                            classNotifyEvents.Event.ID = eventViewModel.ID;
                        }
                        events.Add(notifyEventViewModel);
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Server responses are added as each completes, not in server order, so rows from a faster
        /// server can appear first.
        /// </summary>
        private async Task LoadEventsAsync(IReadOnlyList<string> ids, CancellationToken cancellationToken)
        {
            var request = new GetEventsRequest(ids, true);

            foreach (var responseTask in GetEventsPart(request, cancellationToken).InCompletionOrder())
            { 
                foreach (var viewModel in await responseTask.ConfigureAwait(true))
                {
                    Events.AddRecycledEvent(viewModel);
                }
            }
        }

        #endregion OnDataContextChanged

        /// <summary>
        /// Mirrors the provider's condition list into AllConditions. Added conditions start
        /// selected; removed ones are matched by ID. Replace, Move and Reset only refresh the count
        /// and leave AllConditions as it is.
        /// </summary>
        private void ConditionsWrapperOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems.OfType<ClassCountingCondition>())
                    {
                        var vM = ViewModelFactory.CreateViewModel<ClassCountingConditionViewModel>(newItem);
                        vM.Selected = true;
                        AllConditions.Add(vM);
                    }
                    UpdateChannelsCount();
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems.OfType<ClassCountingCondition>())
                    {
                        // When no view model has that ID, FirstOrDefault gives null and removing
                        // null leaves the collection unchanged.
                        var vM = AllConditions.FirstOrDefault(x => x.ID == oldItem.ID);
                        AllConditions.Remove(vM);
                    }
                    UpdateChannelsCount();
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    UpdateChannelsCount();
                    break;
                // Any action outside the handled ones throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Disposes only the current search's Lifetime; _lifeTime stays alive so the view model can
        /// search again.
        /// </summary>
        private void StopSearch()
        {
            CancelOperation?.Dispose();
            IsSearching = false;
        }

        /// <summary>
        /// Disposes both lifetimes and detaches the handlers before raising CloseViewModel, so no
        /// provider or collection event reaches this instance after it closes.
        /// </summary>
        private void Close()
        {
            _lifeTime?.Dispose();
            CancelOperation?.Dispose();
            _conditionsWrapper.CollectionChanged -= ConditionsWrapperOnCollectionChanged;
            Events.ObjectTypesChanged -= Events_TypesChanged;
            CloseViewModel?.Invoke(this, EventArgs.Empty);
        }
        
        #region Свойства properties

        public static readonly PropertyData EventsProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, EventsCollection>(x => x.Events);
        
        public static readonly PropertyData AllConditionsProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, ObservableCollection<ClassCountingConditionViewModel>>(x => x.AllConditions, null, null);
        public ObservableCollection<ClassCountingConditionViewModel> AllConditions
        {
            get => GetValue<ObservableCollection<ClassCountingConditionViewModel>>(AllConditionsProperty);
            set => SetValue(AllConditionsProperty, value);
        }

        /// <summary>
        /// Defaults to the start of today; together with EndTime, which defaults to the current
        /// moment, it bounds FindAlarmEventsAsync.
        /// </summary>
        public static readonly PropertyData StartTimeProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, DateTime>(x => x.StartTime, () => DateTime.Today, null);
        public DateTime StartTime
        {
            get => GetValue<DateTime>(StartTimeProperty);
            set => SetValue(StartTimeProperty, value);
        }

        public static readonly PropertyData EndTimeProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, DateTime>(x => x.EndTime, () => DateTime.Now, null);
        public DateTime EndTime
        {
            get => GetValue<DateTime>(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }

        public static readonly PropertyData IsSearchingProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, bool>(x => x.IsSearching);
        public bool IsSearching
        {
            get => GetValue<bool>(IsSearchingProperty);
            private set => SetValue(IsSearchingProperty, value);
        }

        /// <summary>
        /// Строка с текстом ошибки.
        /// </summary>
        public static readonly PropertyData ErrorProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, string>(x => x.Error);
        public string Error
        {
            get => GetValue<string>(ErrorProperty);
            private set => SetValue(ErrorProperty, value);
        }

        public static readonly PropertyData SearchIsFinishedProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, bool?>(x => x.IsSearchFinished);
        public bool? IsSearchFinished
        {
            get => GetValue<bool?>(SearchIsFinishedProperty);
            private set => SetValue(SearchIsFinishedProperty, value);
        }

        public static readonly PropertyData TotalCountProperty =
            RegisterProperty<FindClassCountingAlarmEventsViewModel, int>(x => x.TotalCount);

        public int TotalCount
        {
            get => GetValue<int>(TotalCountProperty);
            private set => SetValue(TotalCountProperty, value);
        }
        
        /// <summary>
        /// Defaults to Descending and is registered with OnSortDirectionChanged, so changing it
        /// reruns the search when one can start.
        /// </summary>
        public static readonly PropertyData SortDirectionProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, ListSortDirection?>(x => x.SortDirection, ListSortDirection.Descending, OnSortDirectionChanged);
        public ListSortDirection? SortDirection
        {
            get => GetValue<ListSortDirection?>(SortDirectionProperty);
            set => SetValue(SortDirectionProperty, value);
        }

        /// <summary>
        /// Set only by UpdateValidDates, as a single range from the earliest event date to today.
        /// </summary>
        public static readonly PropertyData CalendarValidIntervalsProperty = RegisterProperty<FindClassCountingAlarmEventsViewModel, IReadOnlyList<CalendarDateRange>>(x => x.CalendarValidIntervals, null, null);
        public IReadOnlyList<CalendarDateRange> CalendarValidIntervals
        {
            get => GetValue<IReadOnlyList<CalendarDateRange>>(CalendarValidIntervalsProperty);
            private set => SetValue(CalendarValidIntervalsProperty, value);
        }
        
        public Command<AnalyticsEventViewModel> SaveEventCommand { get; set; }

        public Command CloseCommand { get; }

        public Command StartCommand { get; }

        public Command StopCommand { get; }

        public Command<ClassCountingConditionViewModel> SelectChannelCommand { get; }

        public Command GetNextEventsCommand { get; }

        #endregion
    }
}
