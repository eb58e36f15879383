/*
 * Holds the settings for an analytics event search: which channels to search, the event-type and
 * object-type filters, and whether events come from analytics servers or from video servers.
 * Channels, FilterEvents, FilterObjects and FromAnalyticsServer are mapped onto the input data
 * provider. Channel edits go through the provider's AddChannel, RemoveChannel and ClearChannels
 * rather than changing the collection here. Changes to the channel collection and switches of
 * FromAnalyticsServer both lead to UpdateValidDates, which recomputes the selectable dates.
 * Initialization builds the two filter view models, revalidates when their IsAllElements changes,
 * and starts a background lookup of the earliest analytics event date; CloseAsync removes those
 * subscriptions and destroys the filter view models.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Catel.Data;
using Catel.MVVM;
using GongSolutions.Wpf.DragDrop;
using JetBrains.Annotations;
using TelreRex.Client.Helpers;
using static TelreRex.Client.Localization.Global;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.SDK.Reports;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

[ValidateModel(typeof(AnalyticsEventsSearchViewModelValidator))]
public class AnalyticsSearchSettingsViewModel
    : SearchSettingsViewModel, IDropTarget
{
    public static readonly PropertyData ChannelsProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, AnalyticsEventsSourcesCollection>(nameof(Channels));

    public static readonly PropertyData AllEventsProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, EventsFilterViewModel>(nameof(AllEvents));

    public static readonly PropertyData AllObjectsProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, ObjectsFilterViewModel>(nameof(AllObjects));

    public static readonly PropertyData FilterEventsProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, IElementFilter>(nameof(FilterEvents));

    public static readonly PropertyData FilterObjectsProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, IElementFilter>(nameof(FilterObjects));

    public static readonly PropertyData SelectedChannelProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, ChannelForSearching?>(nameof(SelectedChannel));

    public static readonly PropertyData FromAnalyticsServerProperty = RegisterProperty<AnalyticsSearchSettingsViewModel, bool>(nameof(FromAnalyticsServer));


    /// <summary>
    /// Relays collection changes of Channels to Channels_Changed; it is set to null in CloseAsync
    /// once unsubscribed.
    /// </summary>
    private ChangeNotificationWrapper? _channelsNotificationWrapper;

    [UsedImplicitly]
    private IViewModelFactory ViewModelFactory { get; }

    [UsedImplicitly]
    private IAnalyticsLinkService AnalyticsLinkService { get; }

    #region Properties

    [ViewModelToModel(nameof(InputDataProvider), nameof(IEventsSearchInputDataProvider.FromAnalyticsServer))]
    public bool FromAnalyticsServer
    {
        get => GetValue<bool>(FromAnalyticsServerProperty);
        set => SetValue(FromAnalyticsServerProperty, value);
    }

    [ViewModelToModel(nameof(InputDataProvider), nameof(IEventsSearchInputDataProvider.Channels))]
    public AnalyticsEventsSourcesCollection Channels
    {
        get => GetValue<AnalyticsEventsSourcesCollection>(ChannelsProperty);
    }

    [ViewModelToModel(nameof(InputDataProvider), nameof(IEventsSearchInputDataProvider.FilterEvents))]
    public IElementFilter FilterEvents
    {
        get => GetValue<IElementFilter>(FilterEventsProperty);
    }

    [ViewModelToModel(nameof(InputDataProvider), nameof(IEventsSearchInputDataProvider.FilterObjects))]
    public IElementFilter FilterObjects
    {
        get => GetValue<IElementFilter>(FilterObjectsProperty);
    }

    public EventsFilterViewModel AllEvents
    {
        get => GetValue<EventsFilterViewModel>(AllEventsProperty);
        private set => SetValue(AllEventsProperty, value);
    }

    public ObjectsFilterViewModel AllObjects
    {
        get => GetValue<ObjectsFilterViewModel>(AllObjectsProperty);
        private set => SetValue(AllObjectsProperty, value);
    }

    public ChannelForSearching? SelectedChannel
    {
        get => GetValue<ChannelForSearching?>(SelectedChannelProperty);
        set => SetValue(SelectedChannelProperty, value);
    }

    /// <summary>
    /// Date range used while FromAnalyticsServer is true. It starts as the full interval and is
    /// narrowed once LoadAnalyticsValidDaysAsync finds the earliest event.
    /// </summary>
    private CalendarDateRange AnalyticsDates { get; set; }
    #endregion

    #region Commands

    public Command<IServerChannel?> AddChannelCommand { get; }

    public Command<IServerChannel?> DeleteChannelCommand { get; }

    public Command DeleteAllChannelsCommand { get; }

    public Command<ChannelForSearching?> RemoveChannelCommand { get; }

    /// <summary>
    /// Enables AddChannelCommand only for a non-null channel that the helper allows in a user list
    /// and whose channel object is not already in Channels.
    /// </summary>
    private bool CanAddChannel(IServerChannel? serverChannel)
    {
        if (serverChannel is null)
        {
            return false;
        }
        if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(serverChannel))
        {
            return false;
        }
        // Duplicates are detected here by channel object, whereas AddChannel checks by Marker.
        if (Channels.All(s => s.Channel != serverChannel))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A null argument yields a null marker, so the command is enabled only if some entry also has
    /// a null marker.
    /// </summary>
    private bool CanRemoveChannel(IServerChannel? serverChannel)
    {
        return Channels.Any(c => c.Marker == serverChannel?.Marker);
    }

    private void DeleteChannel(IServerChannel? serverChannel)
    {
        InputDataProvider.RemoveChannel(serverChannel);
    }

    private void AddChannel(IServerChannel? serverChannel)
    {
        // The null-forgiving operator relies on callers: the command's CanAddChannel rejects null,
        // and TryAddObject passes only matched IServerChannel values.
        if (Channels.All(s => s.Marker != serverChannel!.Marker))
        {
            AddChannelForSearching(serverChannel);
        }
    }

    #endregion Commands
    #region Methods

    public AnalyticsSearchSettingsViewModel(
        IEventsSearchInputDataProvider inputDataProvider,
        IViewModelFactory viewModelFactory,
        IAnalyticsLinkService analyticsLinkService)
        : base(inputDataProvider)
    {
        ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        AnalyticsLinkService = analyticsLinkService ?? throw new ArgumentNullException(nameof(analyticsLinkService));

        DeleteAllChannelsCommand = new Command(ClearChannels);
        RemoveChannelCommand = new Command<ChannelForSearching?>(TakeOutChannel);
        AddChannelCommand = new Command<IServerChannel?>(AddChannel, CanAddChannel, Language.AddEventSearchChannel);
        DeleteChannelCommand = new Command<IServerChannel?>(DeleteChannel, CanRemoveChannel, Language.DeleteEventSearchChannel);

        AnalyticsDates = EverythingInterval;
        // The wrapper is built around the Channels collection as it is at construction and stays
        // subscribed until CloseAsync.
        _channelsNotificationWrapper = new(Channels);
        _channelsNotificationWrapper.CollectionChanged += Channels_Changed;
    }

    protected override Task InitializeAsync()
    {
        // Validation runs at once instead of waiting for the first save, so filter errors show as
        // soon as the view opens.
        DeferValidationUntilFirstSaveCall = false;

        AllEvents = ViewModelFactory.CreateViewModel<EventsFilterViewModel>();
        var eventTypesForFilterViewModel = EventFilterExtensions.GetEventTypesForFilterViewModel();
        // Each filter view model gets the shared filter object plus the full list of types it can
        // offer.
        AllEvents.InitializeAllFilters(FilterEvents, eventTypesForFilterViewModel);
        AllEvents.PropertyChanged += AllFilterEvents_PropertyChanged;

        AllObjects = ViewModelFactory.CreateViewModel<ObjectsFilterViewModel>();
        var objectTypesForFilterViewModel = ObjectFilterExtensions.GetObjectTypesForFilterViewModel();
        AllObjects.InitializeAllFilters(FilterObjects, objectTypesForFilterViewModel);
        AllObjects.PropertyChanged += AllFilterObjects_PropertyChanged;

        // Started without awaiting, so initialization does not wait on server queries; when the
        // task finishes it replaces AnalyticsDates and recomputes valid dates.
        LoadAnalyticsValidDaysAsync(Lifetime.Token);
        return base.InitializeAsync();
    }

    protected override void UpdateValidDates()
    {
        if (Channels == null)
        {
            return;
        }

        // Each channel marker is cropped to its server marker, so FilterDates works per server
        // rather than per channel.
        var cropToServerMarkers = Channels.Select(static x => x.Marker.CropToServerMarker()).ToList();
        FilterDates(cropToServerMarkers);
    }

    private async Task LoadAnalyticsValidDaysAsync(CancellationToken cancellationToken)
    {
        IReadOnlyList<IServerChannel> relatedChannels = AnalyticsLinkService.GetAllAnalyzableChannel();
        IReadOnlyList<IBasicEventsSearch> relatedServers = GetRelatedServers(relatedChannels);
        // Markers for every channel of every known server, not only the channels chosen for the
        // search, are used to find the earliest event.
        var knownChannels = InputDataProvider.Servers.Select(static server => server.Server).SelectMany(static server => server.Channels.Select(static channel => channel.GetMarker()));
        var archiveDate =
            await GetAnalyticsDateAsync(true, knownChannels.ToList(), relatedServers, cancellationToken)
                .ConfigureAwait(true);
        AnalyticsDates = new CalendarDateRange(archiveDate, MaxDate);
        UpdateValidDates();
    }

    /// <summary>
    /// When isFirst is true, asks each server for one event in ascending order, its earliest, and
    /// returns the smallest date. When false, asks in descending order and returns the largest.
    /// Example: servers whose first events fall on day 3 and day 7 yield day 3. If no server
    /// returns an event, or any query throws (cancellation included, since WhenAll rethrows), the
    /// result falls back to MinDate or MaxDate.
    /// </summary>
    private static async Task<DateTime> GetAnalyticsDateAsync(
        bool isFirst,
        IReadOnlyList<Marker> markers,
        IReadOnlyList<IBasicEventsSearch> servers,
        CancellationToken cancellationToken)
    {
        try
        {
            var firstEventFilter = new EventsFilterRequest { Channels = markers, Count = 1, OrderByDescending = !isFirst, WithPictures = false };
            var events = await Task.WhenAll(
                servers
                    .Select(x => x
                        .GetEventsAsync(firstEventFilter, cancellationToken).FirstOrDefaultAsync(cancellationToken).AsTask()))
                .ConfigureAwait(false);

            // Servers that returned no event give null here and are dropped; only the calendar day
            // of the timestamp is kept.
            var dates = events.Where(static x => x != null).Select(static x => x.Timestamp.Date).ToList();
            if (dates.Count == 0)
            {
                return isFirst ? MinDate : MaxDate;
            }
            return isFirst ? dates.Min() : dates.Max();
        }
        catch
        {
            return isFirst ? MinDate : MaxDate;
        }
    }

    private IReadOnlyList<IBasicEventsSearch> GetRelatedServers(IEnumerable<IServerChannel> channels)
    {
        // Collects every analyzer of the given channels and maps each to its analytics server's
        // search interface. Analyzers without analytics are dropped, and duplicates are removed so
        // each server is queried once.
        return channels.SelectMany(AnalyticsLinkService.GetAnalyzers).Distinct().Select(static x => x.Server.Analytics?.BasicEventsSearch).Where(static x => x != null).Distinct()
            .ToList();
    }

    private void AllFilterEvents_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(EventsFilterViewModel.IsAllElements))
        {
            // Forces a full revalidation so the model validator re-checks the filters whenever the
            // all-events choice flips.
            this.Validate(true);
        }
    }

    private void AllFilterObjects_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ObjectsFilterViewModel.IsAllElements))
        {
            this.Validate(true);
        }
    }

    private void Channels_Changed(object? sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateValidDates();
    }

    /// <summary>
    /// Switching FromAnalyticsServer swaps between the analytics range and the video archive range.
    /// </summary>
    protected override CalendarDateRange ActualDates => FromAnalyticsServer ? AnalyticsDates : VideoArchiveDates;

    /// <summary>
    /// Detaches handlers before destroying the filter view models so no further events reach this
    /// instance, then lets the base class close.
    /// </summary>
    protected override async Task CloseAsync()
    {
        if (_channelsNotificationWrapper != null)
        {
            _channelsNotificationWrapper.CollectionChanged -= Channels_Changed;
            _channelsNotificationWrapper.UnsubscribeFromAllEvents();
            _channelsNotificationWrapper = null;
        }

        if (AllEvents != null)
        {
            AllEvents.PropertyChanged -= AllFilterEvents_PropertyChanged;
            CatelViewModelHelper.Destroy(AllEvents);
            AllEvents = null!;
        }

        if (AllObjects != null)
        {
            AllObjects.PropertyChanged -= AllFilterObjects_PropertyChanged;
            CatelViewModelHelper.Destroy(AllObjects);
            AllObjects = null!;
        }
        await base.CloseAsync().ConfigureAwait(false);
    }

    private void AddChannelForSearching(IServerChannel? serverChannel)
    {
        if (!ServerChannelHelper.CanAddChannelInUserListNoAdam(serverChannel))
        {
            return;
        }
        InputDataProvider.AddChannel(serverChannel!);
    }

    private void ClearChannels()
    {
        InputDataProvider.ClearChannels();
    }

    private void TakeOutChannel(ChannelForSearching? channel)
    {
        if (channel is null)
        {
            return;
        }
        InputDataProvider.RemoveChannel(channel);
    }

    /// <summary>
    /// Highlights the target only for a channel the helper allows or for a folder; for any other
    /// data nothing is set.
    /// </summary>
    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
        if (dropInfo.Data is IServerChannel channel &&
            ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
        }
        else if (dropInfo.Data is FolderStateInfo)
        {
            // Folders are accepted without checking their contents here; unsuitable items are
            // skipped on drop.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
        }
    }

    void IDropTarget.Drop(IDropInfo dropInfo)
    {
        TryAddObject(dropInfo.Data);
    }

    private void TryAddFolder(FolderStateInfo folder)
    {
        foreach (object item in folder.Items)
        {
            TryAddObject(item);
        }
    }

    /// <summary>
    /// Adds a permitted channel, or walks a folder's items recursively, so nested folders are
    /// expanded depth-first. Other objects are ignored.
    /// </summary>
    private void TryAddObject(object? item)
    {
        if (item is IServerChannel channel &&
            ServerChannelHelper.CanAddChannelInUserListNoAdam(channel))
        {
            AddChannel(channel);
        }
        else if (item is FolderStateInfo folder)
        {
            TryAddFolder(folder);
        }
    }

    /// <summary>
    /// Only the event's runtime type is checked against the event-type filter; the object filter is
    /// not consulted.
    /// </summary>
    public bool IsEventAcceptable(AnalyticsEventViewModel @event)
    {
        return FilterEvents.IsEventAcceptable(@event.Event);
    }


    protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // ActualDates depends on FromAnalyticsServer, so the valid dates must be recomputed when
        // it changes.
        if (e.PropertyName != nameof(FromAnalyticsServer)) return;
        UpdateValidDates();
    }

    #endregion Methods
}
