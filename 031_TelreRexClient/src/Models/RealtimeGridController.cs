using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Models;

/// <summary>
/// The grid controller of realtime cells: cells of one channel share its processing.
/// </summary>
internal class RealtimeGridController : RealtimeGridControllerBase<RealTimePlayer, RealtimeProcessing, VideoCellViewModel>
{
    private readonly RealtimeVideoProcessingCollection _collection = new();

    public RealtimeGridController(IChannelsProvider channelsProvider) : base(channelsProvider)
    {
    }

    protected override IVideoProcessingCollection<RealtimeProcessing> VideoProcessingCollection => _collection;

    protected override RealTimePlayer CreatePlayer(RealtimeProcessing processing) => new(processing);
}
