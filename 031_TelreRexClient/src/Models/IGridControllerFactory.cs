namespace TelreRex.Client.Models;

/// <summary>
/// Makes the grid controllers of the video panels and archives (GridControllerFactory).
/// </summary>
public interface IGridControllerFactory
{
    /// <summary>
    /// Realtime cells; each cell gets its own decoder when the options ask for unique decoders.
    /// </summary>
    GridControllerBase<RealTimePlayer, RealtimeProcessing> CreateRealtimeController();

    ArchiveGridController CreateArchiveController();

    AnalyticsGridController CreateAnalyticsController();

    /// <summary>
    /// Realtime, archive and socket cells mixed in one grid.
    /// </summary>
    MixedRealTimeGridController CreateSwitchingController();
}
