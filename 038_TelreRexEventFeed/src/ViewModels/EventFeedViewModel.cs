/*
 * Presents an event feed model in the view: Catel maps most properties to the same-named
 * properties of the IEventFeed model, and AnalyticsEventsListView shows the feed's events filtered
 * by EventsFilterViewModel and sorted newest first. GetRecentEventsCommand asks every event search
 * service reachable from the feed's connected channels for recent events, merges the results and
 * adds them to the feed oldest first. Expanding an event opens an ExpandedEventViewModel that
 * pages through the same filtered, sorted view by means of delegates passed to it. The constructor
 * and InitializeAsync subscribe to service, collection and filter events, and CloseAsync detaches
 * each of those handlers and destroys the child view models.
 */
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Controls;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.Security;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.ViewModels;
using TelreRex.Common;
using TelreRex.UICommon;
using EventContext = TelreRex.Client.Models.Analytics.EventContext;

namespace TelreRex.EventFeed.ViewModels;

public class EventFeedViewModel : ViewModelBase
{
    #region UI properties

    /// <summary>
    /// Marked as the model below, so every property carrying ViewModelToModel(nameof(EventFeed)) is
    /// kept in step with the property of the same name on this feed.
    /// </summary>
    public static readonly PropertyData EventFeedProperty =
        RegisterProperty<EventFeedViewModel, IEventFeed>(x => x.EventFeed);

    public static readonly PropertyData EventsProperty =
        RegisterProperty<EventFeedViewModel, EventsCollection>(x => x.Events);

    public static readonly PropertyData ExpandedEventViewModelProperty =
        RegisterProperty<EventFeedViewModel, ExpandedEventViewModel?>(x => x.ExpandedEventViewModel);

    /// <summary>
    /// 200 is only the registered default; the mapping to the model can replace it once the model
    /// is set.
    /// </summary>
    public static readonly PropertyData EventImageSizeProperty =
        RegisterProperty<EventFeedViewModel, int>(x => x.EventImageSize, 200);

    public static readonly PropertyData IsAutoAnimatingProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsAutoAnimating);

    public static readonly PropertyData IsSetupProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsSetup);

    public static readonly PropertyData IsAnyAnalyticsConnectedProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsAnyAnalyticsConnected);

    public static readonly PropertyData EventsFilterViewModelProperty =
        RegisterProperty<EventFeedViewModel, EventsFilterViewModel>(x => x.EventsFilterViewModel);

    public static readonly PropertyData BottomViewModelProperty =
        RegisterProperty<EventFeedViewModel, ViewModelBase?>(x => x.BottomViewModel);

    /// <summary>
    /// Backs IsEventsOnMapViewAccessible even though the field is named after object map
    /// availability.
    /// </summary>
    public static readonly PropertyData ObjectMapAvailableProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsEventsOnMapViewAccessible);

    public static readonly PropertyData IsFindingLastProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsFindingLast);

    public static readonly PropertyData IsListViewModeProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsListViewMode);

    public static readonly PropertyData HasEventsProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.HasEvents);

    public static readonly PropertyData IsClassConfidenceShownProperty =
        RegisterProperty<EventFeedViewModel, bool>(x => x.IsClassConfidenceShown);
    #endregion
    /// <summary>
    /// Its Token is handed to each recent-events fetch; CloseAsync disposes it.
    /// </summary>
    private readonly Lifetime _lifetime;

    /// <summary>
    /// With SupportIEditableObject off, Catel does not run the feed through IEditableObject begin,
    /// cancel or end edit calls.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    private IEventFeed EventFeed
    {
        get => GetValue<IEventFeed>(EventFeedProperty);
        set => SetValue(EventFeedProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public bool IsAutoAnimating
    {
        get => GetValue<bool>(IsAutoAnimatingProperty);
        set => SetValue(IsAutoAnimatingProperty, value);
    }

    /// <summary>
    /// Getter only, so the value comes from the model through the mapping and nothing in this class
    /// writes it.
    /// </summary>
    [ViewModelToModel(nameof(EventFeed))]
    public bool IsClassConfidenceShown => GetValue<bool>(IsClassConfidenceShownProperty);

    public EventsFilterViewModel EventsFilterViewModel
    {
        get => GetValue<EventsFilterViewModel>(EventsFilterViewModelProperty);
        private set => SetValue(EventsFilterViewModelProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public int EventImageSize
    {
        get => GetValue<int>(EventImageSizeProperty);
        set => SetValue(EventImageSizeProperty, value);
    }

    [ViewModelToModel(nameof(EventFeed))]
    public bool IsListViewMode => GetValue<bool>(IsListViewModeProperty);

    /// <summary>
    /// The same collection as eventFeed.Events, which is also the source of
    /// AnalyticsEventsListView, so Events.Count counts events hidden by the filter too.
    /// </summary>
    [ViewModelToModel(nameof(EventFeed))]
    public EventsCollection Events => GetValue<EventsCollection>(EventsProperty);

    [ViewModelToModel(nameof(EventFeed))]
    public bool IsSetup => GetValue<bool>(IsSetupProperty);

    public bool IsAnyAnalyticsConnected
    {
        get => GetValue<bool>(IsAnyAnalyticsConnectedProperty);
        private set => SetValue(IsAnyAnalyticsConnectedProperty, value);
    }

    public ExpandedEventViewModel? ExpandedEventViewModel
    {
        get => GetValue<ExpandedEventViewModel?>(ExpandedEventViewModelProperty);
        private set => SetValue(ExpandedEventViewModelProperty, value);
    }

    public ViewModelBase? BottomViewModel
    {
        get => GetValue<ViewModelBase?>(BottomViewModelProperty);
        private set => SetValue(BottomViewModelProperty, value);
    }

    public bool IsEventsOnMapViewAccessible
    {
        get => GetValue<bool>(ObjectMapAvailableProperty);
        private set => SetValue(ObjectMapAvailableProperty, value);
    }

    public bool IsFindingLast
    {
        get => GetValue<bool>(IsFindingLastProperty);
        private set => SetValue(IsFindingLastProperty, value);
    }

    public bool HasEvents
    {
        get => GetValue<bool>(HasEventsProperty);
        private set => SetValue(HasEventsProperty, value);
    }

    /// <summary>
    /// Services below are set once in the constructor and never replaced.
    /// </summary>
    private IViewModelFactory ViewModelFactory { get; }
    private IDialogService DialogService { get; }
    private IAnalyticsLinkService AnalyticsLinkService { get; }
    private IAnalyticsEventsFactory AnalyticsEventsFactory { get; }
    private IEventsOnMapFactory EventsOnMapFactory { get; }

    public Command ClearCommand { get; }
    
    public Command<AnalyticsEventViewModel> ExpandEventCommand { get; }
    public Command<AnalyticsEventViewModel> RemoveEventCommand { get; }
    public Command<AnalyticsEventViewModel> SaveEventCommand { get; }
    public Command<AnalyticsEventViewModel> SaveGifEventCommand { get; }
    public Command GetRecentEventsCommand { get; }
    public Command ShowEventsOnMapCommand { get; }

    /// <summary>
    /// WPF hands out one default view per collection, so the filter and sort set here are seen by
    /// anything else bound to the feed's default view; CloseAsync removes the filter for that
    /// reason.
    /// </summary>
    public CollectionView AnalyticsEventsListView { get; }

    public EventFeedViewModel(IEventFeed eventFeed, IViewModelFactory viewModelFactory, IDialogService dialogService,
        IAnalyticsLinkService analyticsLinkService, IAnalyticsEventsFactory analyticsEventsFactory,
        IEventsOnMapFactory eventsOnMapFactory)
    {
        EventFeed = eventFeed ?? throw new ArgumentNullException(nameof(eventFeed));
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));
        AnalyticsEventsFactory = analyticsEventsFactory ?? throw new ArgumentNullException(nameof(analyticsEventsFactory));
        EventsOnMapFactory = eventsOnMapFactory ?? throw new ArgumentNullException(nameof(eventsOnMapFactory));
        _lifetime = new Lifetime();

        AnalyticsEventsListView = (CollectionView) CollectionViewSource.GetDefaultView(eventFeed.Events);

        ClearCommand = new Command(Clear);
        ExpandEventCommand = new Command<AnalyticsEventViewModel>(ExpandEvent);
        RemoveEventCommand = new Command<AnalyticsEventViewModel>(RemoveEvent);
        // The can-execute check always passes; the security tag is the other input, and
        // SnapshotCommandTagOnCanExecuteChanged re-raises both save commands when the tag changes.
        SaveEventCommand = new Command<AnalyticsEventViewModel>(ev => EventFeed.SaveEvent(ev), _ => true, SecurityCommandsTags.ExportSnapshotCommandTag);
        SaveGifEventCommand = new Command<AnalyticsEventViewModel>(ev => EventFeed.SaveGifEvent(ev), _ => true, SecurityCommandsTags.ExportSnapshotCommandTag);
        GetRecentEventsCommand = new Command(GetRecentEvents);
        ShowEventsOnMapCommand = new Command(ShowEventsOnMap);

        // CloseAsync detaches both.
        AnalyticsLinkService.IsAnalyzingChanged += AnalyticsLinkService_IsAnalyzingChanged;
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged += SnapshotCommandTagOnCanExecuteChanged;
    }

    private void ShowEventsOnMap()
    {
        // Any panel already open is destroyed first, so at most one bottom view model is alive at
        // a time.
        CloseBottomViewModel();

        // CloseBottomViewModel is passed in so the map dialog can close itself through the same
        // path.
        var vm = EventsOnMapFactory.CreateDialog(Events, CloseBottomViewModel);
        BottomViewModel = vm;
    }

    private void CloseBottomViewModel()
    {
        CatelViewModelHelper.Destroy(BottomViewModel);
        BottomViewModel = null;
    }

    private void AnalyticsLinkService_IsAnalyzingChanged(object? sender, Marker e)
    {
        RaiseAnalyticsConnections();
    }

    private void RaiseAnalyticsConnections()
    {
        // True as soon as one event search service is reachable through the connected channels.
        IsAnyAnalyticsConnected = GetServers(ConnectedChannels).Count > 0;
    }

    /// <summary>
    /// Evaluated anew on every access; feed channels with no server channel are skipped.
    /// </summary>
    private IEnumerable<IServerChannel> ConnectedChannels => EventFeed.Channels.Select(x => x.Channel)
        .Where(x => x is not null)!;

    private async Task GetRecentEventsAsync(CancellationToken cancellationToken)
    {
        // Set while the fetch runs and reset in finally, so it clears on success, cancellation and
        // failure alike.
        IsFindingLast = true;

        try
        {
            await GetRecentEventsCoreAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            IsFindingLast = false;
        }
    }
    
    /// <summary>
    /// Each guard below ends the fetch without touching the feed: no search service, no channel
    /// markers, or an empty type selection.
    /// </summary>
    private async Task GetRecentEventsCoreAsync(CancellationToken cancellationToken)
    {
        var connectedChannels = ConnectedChannels.ToList();
        var servers = GetServers(connectedChannels);
        if (servers.Count == 0)
        {
            return;
        }

        var markers = connectedChannels.Select(x => x.GetMarker()).Where(x => x != null).ToList();
        if (markers.Count == 0)
        {
            return;
        }

        // Null means all feed event types are selected and no type restriction is sent; an empty
        // list means none is selected, so nothing can match.
        var eventTypes = PrepareEventTypes(EventFeed.EventTypes);
        if (eventTypes is not null && eventTypes.Count == 0)
        {
            return;
        }

        var objectTypes = PrepareObjectTypes(EventFeed.ObjectTypes);
        if (objectTypes is not null && objectTypes.Count == 0)
        {
            return;
        }

        // servers.Count is above zero here. With MaxEventCount 100 and 3 servers: Min(20, 100) =
        // 20, 100 / 3 = 33, Max gives 33, under the cap of 50, so 33 each.
        var eventsPerServer = GetEventCountPerServer(EventFeed.MaxEventCount, servers.Count);
        var filterRequest = new EventsFilterRequest
        {
            Channels = markers,
            EventTypes = eventTypes,
            ObjectTypes = objectTypes,
            Count = eventsPerServer,
            OrderByDescending = true,
        };

        // Each server yields its own newest-first stream; the comparer puts later timestamps
        // first, so the merged list runs newest to oldest and may hold up to servers times
        // eventsPerServer events.
        var list = await servers.Select(x => x.GetEventsAsync(filterRequest, cancellationToken))
            .GetSortedStreamAsync((a, b) => b.Timestamp.CompareTo(a.Timestamp), cancellationToken)
            .ToListAsync(cancellationToken);

        // Reversed so events reach the feed oldest first, in the order they happened.
        list.Reverse();
        
        foreach (var ev in list)
        {
            // Resuming on the captured context keeps each AddEvent on the caller's thread; events
            // are converted and added one at a time, in order.
            var eventViewModel = await AnalyticsEventsFactory
                .GetEventViewModelAsync(ev, EventContext.ArchiveRestrict, cancellationToken)
                .ConfigureAwait(true);

            EventFeed.AddEvent(eventViewModel);
        }
    }

    /// <summary>
    /// Floor is Min(20, feedCapacity), ceiling is 50. Capacity 10 with 4 servers: 10 / 4 = 2,
    /// raised to 10. Capacity 500 with 1 server: 500, capped to 50.
    /// </summary>
    private static int GetEventCountPerServer(int feedCapacity, int servers)
    {
        return Math.Min(Math.Max(Math.Min(20, feedCapacity), feedCapacity / servers), 50);
    }

    private static IReadOnlyList<Type>? PrepareEventTypes(IReadOnlyList<Type> eventTypes)
    {
        // Except leaves the feed types absent from the selection; none left means the selection
        // covers them all, so null stands for no restriction.
        if (!EventFeedHelper.GetEventTypesForEventFeed().Except(eventTypes).Any())
        {
            return null;
        }

        return eventTypes;
    }

    private static IReadOnlyList<Type>? PrepareObjectTypes(IReadOnlyList<Type> objectTypes)
    {
        // Same rule as PrepareEventTypes, applied to object types.
        if (!EventFeedHelper.GetObjectTypesForEventFeed().Except(objectTypes).Any())
        {
            return null;
        }

        return objectTypes;
    }
    
    private static IReadOnlyList<Type>? GetEventTypes(Client.SDK.Events.IElementFilter eventFilter)
    {
        var collection = eventFilter
            .GetEventTypesForSearch(EventFeedHelper.GetEventTypesForEventFeed())
            .ToArray();

        // SequenceEqual also compares order, so null is returned only when the filter yields the
        // full list in the same order.
        if (collection.SequenceEqual(EventFeedHelper.GetEventTypesForEventFeed()))
        {
            return null;
        }

        return collection;
    }

    private List<IBasicEventsSearch> GetServers(IEnumerable<IServerChannel> channels)
    {
        // Channels that share an analyzer, and analyzers that share a search service, are merged
        // by Distinct, so each service is queried once; analyzers whose server has no analytics or
        // no basic search are dropped.
        return channels
            .SelectMany(AnalyticsLinkService.GetAnalyzers)
            .Distinct()
            .ToList()
            .Select(x => x.Server.Analytics)
            .Where(x => x is not null)!
            .Select(x => x.BasicEventsSearch)
            .Where(x => x is not null)!
            .Distinct()
            .ToList();
    }

    private void SnapshotCommandTagOnCanExecuteChanged(object? sender, EventArgs e)
    {
        // Makes bound controls re-query both save commands when the export snapshot tag changes.
        SaveEventCommand.RaiseCanExecuteChanged();
        SaveGifEventCommand.RaiseCanExecuteChanged();
    }

    protected override Task InitializeAsync()
    {
        // Runs first because the Filter lambda below reads EventsFilterViewModel.
        InitializeEventsFilter();

        RaiseAnalyticsConnections();

        // Hides anything that is not an AnalyticsEventViewModel and any event whose type the
        // filter view model rejects.
        AnalyticsEventsListView.Filter = o => o is AnalyticsEventViewModel a
                                        && EventsFilterViewModel.IsAcceptable(a.Event.GetType());

        AnalyticsEventsListView.SortDescriptions.Add(
            new SortDescription(nameof(AnalyticsEventViewModel.Timestamp), ListSortDirection.Descending));

        // Subscribed only when the source reports changes; CloseAsync detaches under the same
        // check.
        if (AnalyticsEventsListView.SourceCollection is System.Collections.Specialized.INotifyCollectionChanged source)
        {
            source.CollectionChanged += EventsSource_CollectionChanged;
        }

        // Initial value; EventsSource_CollectionChanged keeps it current afterwards.
        HasEvents = Events.Count > 0;

        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
        // Detached in CloseAsync.
        EventsOnMapFactory.IsAvailableChanged += EventsOnMapFactory_IsAvailableChanged;
        return base.InitializeAsync();
    }

    private void EventsSource_CollectionChanged(object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        HasEvents = Events.Count > 0;
    }

    private void EventsOnMapFactory_IsAvailableChanged(object? sender, EventArgs e)
    {
        IsEventsOnMapViewAccessible = EventsOnMapFactory.IsAvailable;
    }

    /// <summary>
    /// Builds the filter view model with no parameter, seeds it with the feed's realtime filter and
    /// the event types now present, and keeps its type list current through TypesChanged.
    /// </summary>
    private void InitializeEventsFilter()
    {
        Events.TypesChanged += Events_TypesChanged;
        
        EventsFilterViewModel = ViewModelFactory.CreateViewModel<EventsFilterViewModel>(null);
        
        EventsFilterViewModel.Refresh += EventsFilterViewModel_Refresh;

        EventsFilterViewModel.InitializeAllFilters(EventFeed.RealtimeFilter, Events.GetTypesInCollection());
    }

    private void Events_TypesChanged(object? sender, HashSet<Type> typesInCollection)
    {
        EventsFilterViewModel.RefreshFilters(typesInCollection);
    }

    private void EventsFilterViewModel_Refresh(object? sender, EventArgs e)
    {
        // Re-runs the view's Filter on every event after the filter settings change.
        AnalyticsEventsListView.Refresh();
    }

    private void RemoveEvent(AnalyticsEventViewModel ev)
    {
        EventFeed.RemoveEvent(ev);
    }

    /// <summary>
    /// Does nothing when no event is expanded.
    /// </summary>
    public void CloseExpandedEvent()
    {
        ExpandedEventViewModel?.CloseWait(false);
    }

    /// <summary>
    /// Async void because it is a command handler; exceptions are traced rather than rethrown. The
    /// navigation delegates work on AnalyticsEventsListView, so paging follows the filtered,
    /// newest-first order.
    /// </summary>
    private async void ExpandEvent(AnalyticsEventViewModel ev)
    {
        ExpandedEventViewModel? expandedEvent = null;
        try
        {
            var expandEventParameter = new ExpandEventParameter(ev, GetNextItemAsync, GetPrevItemAsync,
                CanMoveNext, CanMovePrev, GetCollectionCount, MoveCurrentTo);

            ExpandedEventViewModel = ViewModelFactory.CreateViewModel<ExpandedEventViewModel>(expandEventParameter);
            expandedEvent = ExpandedEventViewModel;

            if (ExpandedEventViewModel is not null)
            {
                ((System.Collections.Specialized.INotifyCollectionChanged) AnalyticsEventsListView).CollectionChanged += ExpandedEventViewModel_ChangeStateNavigationButtons;
                // Waits until the expanded view finishes; while it is open, changes to the view
                // refresh its navigation buttons.
                await ExpandedEventViewModel.Completion.ConfigureAwait(true);
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e);
        }
        finally
        {
            ((System.Collections.Specialized.INotifyCollectionChanged) AnalyticsEventsListView).CollectionChanged -= ExpandedEventViewModel_ChangeStateNavigationButtons;
            // A second expand may have replaced ExpandedEventViewModel meanwhile, so only this
            // call's instance is destroyed, and the property is cleared only if it still holds it.
            CatelViewModelHelper.Destroy(expandedEvent);
            if (ReferenceEquals(ExpandedEventViewModel, expandedEvent))
            {
                ExpandedEventViewModel = null;
            }
        }
    }

    private void ExpandedEventViewModel_ChangeStateNavigationButtons(object? sender,
        System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ExpandedEventViewModel?.ChangeStateNavigationButtons();
        // HasEvents is also refreshed here while an event is expanded.
        HasEvents = Events.Count > 0;
    }

    /// <summary>
    /// Async void command handler; the feed is cleared only when the user confirms the dialog.
    /// </summary>
    private async void Clear()
    {
        if (await ShowConfirmClearDialogAsync().ConfigureAwait(true))
        {
            EventFeed.Clear();
        }
    }

    private Task<bool> ShowConfirmClearDialogAsync()
    {
        return DialogService.ShowConfirmDialogAsync(this, Global.Language.ClearEventsDilaogTitleText,
            Global.Language.ClearEventsDilaogBodyText);
    }

    protected override Task CloseAsync()
    {
        // Detaches, in turn, each handler attached in the constructor, InitializeAsync and
        // InitializeEventsFilter.
        _lifetime.Dispose();
        AnalyticsLinkService.IsAnalyzingChanged -= AnalyticsLinkService_IsAnalyzingChanged;
        Events.TypesChanged -= Events_TypesChanged;
        SecurityCommandsTags.ExportSnapshotCommandTag.CanExecuteChanged -= SnapshotCommandTagOnCanExecuteChanged;
        EventsFilterViewModel.Refresh -= EventsFilterViewModel_Refresh;
        EventsOnMapFactory.IsAvailableChanged -= EventsOnMapFactory_IsAvailableChanged;
        if (AnalyticsEventsListView.SourceCollection is System.Collections.Specialized.INotifyCollectionChanged source)
        {
            source.CollectionChanged -= EventsSource_CollectionChanged;
        }
        // The default view outlives this view model, so the filter that reads
        // EventsFilterViewModel is removed before that view model is destroyed.
        AnalyticsEventsListView.Filter = null;
        CatelViewModelHelper.Destroy(EventsFilterViewModel);
        return base.CloseAsync();
    }

    /// <summary>
    /// After the last item, MoveCurrentToNext leaves the position past the end and CurrentItem
    /// null, so null is returned; the result is wrapped in a completed task.
    /// </summary>
    private Task<AnalyticsEventViewModel?> GetNextItemAsync()
    {
        AnalyticsEventsListView.MoveCurrentToNext();
        return Task.FromResult((AnalyticsEventViewModel?) AnalyticsEventsListView.CurrentItem);
    }

    private Task<AnalyticsEventViewModel?> GetPrevItemAsync()
    {
        AnalyticsEventsListView.MoveCurrentToPrevious();
        return Task.FromResult((AnalyticsEventViewModel?) AnalyticsEventsListView.CurrentItem);
    }

    private bool CanMoveNext()
    {
        // With 5 visible items, position 4 gives 4 < 4, false; position 3 gives true.
        return AnalyticsEventsListView.CurrentPosition < AnalyticsEventsListView.Count - 1;
    }

    private bool CanMovePrev()
    {
        // False at position 0 and also at -1, before the first item.
        return AnalyticsEventsListView.CurrentPosition > 0;
    }

    private int GetCollectionCount()
    {
        return AnalyticsEventsListView.Count;
    }
    
    /// <summary>
    /// Lets the expanded view sync the view's current item to the event it shows, so later next and
    /// previous moves start from that event.
    /// </summary>
    private void MoveCurrentTo(object obj)
    {
        AnalyticsEventsListView.MoveCurrentTo(obj); 
    }

    private void GetRecentEvents() 
    {
        // Not awaited; TaskWatcher receives the task and the failure message, and closing this
        // view model disposes _lifetime, the source of the token.
        TaskWatcher.Watch(GetRecentEventsAsync(_lifetime.Token), "Get recent events failed!");
    }
}
