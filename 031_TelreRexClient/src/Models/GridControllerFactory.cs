using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class GridControllerFactory(IChannelsProvider channelsProvider, ISyncPlayServiceFactory syncPlayServiceFactory, IAppOptions appOptions)
    : IGridControllerFactory
{
    private IChannelsProvider ChannelsProvider { get; } = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
    private ISyncPlayServiceFactory SyncPlayServiceFactory { get; } = syncPlayServiceFactory ?? throw new ArgumentNullException(nameof(syncPlayServiceFactory));
    private IAppOptions AppOptions { get; } = appOptions ?? throw new ArgumentNullException(nameof(appOptions));

    public GridControllerBase<RealTimePlayer, RealtimeProcessing> CreateRealtimeController()
        => AppOptions.UseUniqueCellDecoders
            ? new UniqueDecodersGridController(ChannelsProvider)
            : new RealtimeGridController(ChannelsProvider);

    public ArchiveGridController CreateArchiveController() => new(ChannelsProvider, SyncPlayServiceFactory);

    public AnalyticsGridController CreateAnalyticsController() => new(ChannelsProvider);

    public MixedRealTimeGridController CreateSwitchingController() => new(this);
}
