/*
 * Turns new event descriptions from the enterprise service into event view models for the client
 * UI. The constructor stores its dependencies and starts fetching the server time offset in the
 * background. CreateEventAsync then picks a path by the type of the source's server id. It builds
 * a view model only for analytics servers, by loading the optional to-do list, building an
 * analytics event with a camera marker and wrapping the event in a view model.
 */
using Catel.Services;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.EventHandling;

using TelreRex.Client.Models;
using TelreRex.Client.ViewModels;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Play.Decoding;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;
using IServerProvider = Client.SDK.IServerProvider;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.Models.VideoSource;

public partial class EnterpriseEventsFactory : Client.Models.Analytics.IEnterpriseEventsFactory, IDisposable {
    private readonly Lifetime _lifetime = new Lifetime();


    /// <summary>
    /// Stays TimeSpan.Zero until the fetch started in the constructor completes, so reads before
    /// then see no offset.
    /// </summary>
    private TimeSpan ServerTimeOffset { get; set; }

    private IEnterpriseClientServiceWrapper EnterpriseService { get; }

    private IServerProvider ServerProvider { get; }

    private IToDoListDictionaryService ToDoListDictionaryService { get; }

    private Client.IAppOptions AppOptions { get; }

    private IBitmapSourceDecoder DecoderService { get; }

    public EnterpriseEventsFactory(IEnterpriseClientServiceWrapper enterpriseService, IDispatcherService dispatcherService,
        IBitmapSourceDecoder decoderService, IServerProvider serverProvider, IToDoListDictionaryService toDoListDictionaryService,
        Client.IAppOptions appOptions) {
        // The supplied decoder is kept only inside a caching decoder that also receives the
        // dispatcher service.
        DecoderService =
            new CachingBitmapSourceDecoder(decoderService, dispatcherService);
        EnterpriseService = enterpriseService ?? throw new ArgumentNullException(nameof(enterpriseService));
        ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));
        ToDoListDictionaryService = toDoListDictionaryService ??
                                    throw new ArgumentNullException(nameof(toDoListDictionaryService));
        AppOptions = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

        // The fetch is not awaited, so construction returns at once; the task goes to TaskWatcher
        // with a label string.
        TaskWatcher.Watch(TryGetTimeOffset(), "OOPS");
    }

    private async Task TryGetTimeOffset() {
        ServerTimeOffset = await EnterpriseService.TryGetTimeOffset(_lifetime.Token);
    }

    public async Task<EnterpriseEventViewModel?> CreateEventAsync(NewEventDescription enterpriseEvent,
        CancellationToken cancellationToken) {
        // Analytics server ids produce a view model; video server ids and any other id type give
        // null, so callers must expect no result.
        switch (enterpriseEvent.Source.ServerId) {
            case AnalyticsServerId analyticsServerId:
                return await CreateFromVideoAnalyticsEvent(enterpriseEvent, analyticsServerId, cancellationToken);
            case VideoServerId videoServerId:
                return null;
        }

        return null;
    }

    private async Task<EnterpriseEventViewModel> CreateFromVideoAnalyticsEvent(
        NewEventDescription enterpriseEvent,
        AnalyticsServerId analyticsServerId, CancellationToken cancellationToken
    ) {
        // The provider may not know the server; CreateAnalyticsEvent then falls back to a marker
        // built from the id.
        var server = ServerProvider.TryFindServer(analyticsServerId);

        ToDoListEventHandling? toDoList = null;
        // Without a to-do list id no lookup happens and the view model is given a null list.
        if (enterpriseEvent.ToDoListId != null) {
            toDoList = await ToDoListDictionaryService.GetToDoListAsync(enterpriseEvent.ToDoListId.Value, null);
        }

        var analyticsEvent = CreateAnalyticsEvent(server, enterpriseEvent);

        var viewModel = CreateViewModel(analyticsEvent, server, enterpriseEvent, cancellationToken);
        viewModel.SetToDoList(toDoList);

        return viewModel;
    }

    private AnalyticsEvent CreateAnalyticsEvent(IServer? server, NewEventDescription enterpriseEvent) {
        Marker marker;
        // The server's own marker is used only when the server is known, has analytics, and its
        // channel whose ChannelID equals the source channel index is an IAnalyzer; a missing
        // channel fails the pattern and takes the else branch.
        if (server is {Analytics: not null} &&
            server.Channels.FirstOrDefault(x => x.ChannelID == enterpriseEvent.Source.ChannelIndex) is IAnalyzer) {
            marker = Marker.ForCamera(server.Marker, (int) enterpriseEvent.Source.ChannelIndex);
        }
        else {
            marker = Marker.ForCamera(
                Marker.ForServer("nva", enterpriseEvent.Source.ServerId.ToString()!,
                    5000),
                (int) enterpriseEvent.Source.ChannelIndex);
        }

        var analyticsEvent = VideoAnalyticsEventsFactory.CreateAnalyticsEvent(enterpriseEvent.EventKind, marker);
        // The timestamp and the internal event id, as a string, are copied from the description.
        analyticsEvent.Timestamp = enterpriseEvent.TimeStamp;
        analyticsEvent.ID = enterpriseEvent.EventId.InternalId.ToString();
        return analyticsEvent;
    }

    public void Dispose() {
    }
}
