/*
 * Analytics form of the generic search view model. It supplies an analytics event collection and
 * uses AnalyticsSearchSettingsViewModel for its settings, whose channel commands it exposes. It
 * chooses the event stream according to the settings' FromAnalyticsServer flag. Arriving events
 * are added to the list only if the settings' event-type filter accepts them.
 */
using System;
using System.Threading.Tasks;
using Catel.MVVM;
using JetBrains.Annotations;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels;

public class AnalyticsSearchViewModel
    : SearchViewModel<AnalyticsEventViewModel>
{
    [UsedImplicitly]
    private IArchiveEventsStreamFactory ArchiveEventsStreamFactory { get; }

    public AnalyticsSearchViewModel(
        IEventsSearchInputDataProvider inputDataProvider,
        IViewModelFactory viewModelFactory,
        IArchiveEventsStreamFactory archiveEventsStreamFactory)
        : base(inputDataProvider, new AnalyticsEventsCollection(), viewModelFactory)
    {
        ArchiveEventsStreamFactory = archiveEventsStreamFactory ??
                                     throw new ArgumentNullException(nameof(archiveEventsStreamFactory));
    }

    protected override DateTime GetEventPlayTimestamp(AnalyticsEventViewModel @event)
    {
        // Playback starts five seconds before the event, so an event at 12:00:10 plays from
        // 12:00:05.
        var offset = -TimeSpan.FromSeconds(5);
        return @event.Timestamp.Add(offset);
    }

    protected override SearchSettingsViewModel CreateSettingsViewModel()
    {
        return ViewModelFactory.CreateViewModel<AnalyticsSearchSettingsViewModel>(InputDataProvider);
    }

    protected override IEventsListViewModel<AnalyticsEventViewModel> CreateEventsListViewModel(
        EventsCollection<AnalyticsEventViewModel> events)
    {
        var viewModel = ViewModelFactory.CreateViewModel<AnalyticsEventsListViewModel>(events);
        viewModel.PlayArchiveCommand = PlayEventArchiveCommand;
        // Removes the list's size limit, so every accepted event is kept.
        viewModel.Events.MaxCount = int.MaxValue;
        return viewModel;
    }

    /// <summary>
    /// Any exception from filtering or adding is swallowed, so it does not reach the caller that
    /// delivers events.
    /// </summary>
    protected override void OnEventArrived(AnalyticsEventViewModel @event)
    {
        try
        {
            if (!Settings.IsEventAcceptable(@event))
            {
                return;
            }
            AddEvent(@event);
        }
        catch (Exception)
        {
        }
    }

    public override async Task ActivateAsync()
    {
        // A new video view model is created and initialized on each activation and switched to
        // analytics markers.
        EventSearchVideoViewModel = ViewModelFactory.CreateViewModel<EventSearchVideoViewModel>(InputDataProvider);
        EventSearchVideoEx.UseAnalyticsMarker(EventSearchVideoViewModel);
        EventSearchVideoViewModel.ExpandCellCommand = ExpandVideoCellCommand;
        await EventSearchVideoViewModel.InitializeViewModelAsync();
    }

    protected override IArchiveEventsStream<AnalyticsEventViewModel> CreateStream()
    {
        if (Settings.FromAnalyticsServer)
        {
            return ArchiveEventsStreamFactory.CreateAnalyticsServerStream();
        }

        return ArchiveEventsStreamFactory.CreateVideoServerAnalyticsStream();
    }

    /// <summary>
    /// Null if the settings view model is of another type, which the null-conditional calls below
    /// allow for.
    /// </summary>
    private AnalyticsSearchSettingsViewModel Settings => SearchSettingsViewModel as AnalyticsSearchSettingsViewModel;


    public override Command<IServerChannel?>? GetChannelConnectCommand()
    {
        return Settings?.AddChannelCommand;
    }

    public override Command<IServerChannel?>? GetChannelDisconnectCommand()
    {
        return Settings?.DeleteChannelCommand;
    }
}
