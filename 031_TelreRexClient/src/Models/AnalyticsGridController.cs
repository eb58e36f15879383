using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Models.VideoPlaying.Analytics;
using TelreRex.ClientCore.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
/// The grid controller of socket cells, which show analytics channels' own video.
/// </summary>
public class AnalyticsGridController : RealtimeGridControllerBase<AnalyticsRealTimePlayer, AnalyticsPlayerVideoProcessing, SocketCellViewModel>
{
    private readonly AnalyticsVideoProcessingCollection _collection = new();

    public AnalyticsGridController(IChannelsProvider channelsProvider) : base(channelsProvider)
    {
    }

    protected override IVideoProcessingCollection<AnalyticsPlayerVideoProcessing> VideoProcessingCollection => _collection;

    protected override AnalyticsRealTimePlayer CreatePlayer(AnalyticsPlayerVideoProcessing processing) => new(processing);
}
