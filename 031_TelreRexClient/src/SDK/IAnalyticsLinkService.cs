namespace TelreRex.Client.SDK;

/// <summary>
/// Links video channels with the analytics channels (IAnalyzer) that analyse them
/// (AnalyticsLinkService).
/// </summary>
public interface IAnalyticsLinkService : IDisposable
{
    /// <summary>
    /// Raised with the video channel's marker when the set of its analysers may have changed.
    /// </summary>
    event EventHandler<Marker>? IsAnalyzingChanged;

    /// <summary>
    /// The analysers of a channel among all channels, enabled or not.
    /// </summary>
    IReadOnlyList<IServerChannel> GetAllAnalyzersVeryVeryBad(IServerChannel channel);

    bool IsAnalyzing(IServerChannel channel);

    IReadOnlyList<IServerChannel> GetAnalyzers(IServerChannel channel);

    /// <summary>
    /// The enabled channels that some analyser analyses.
    /// </summary>
    IReadOnlyList<IServerChannel> GetAllAnalyzableChannel();

    IReadOnlyList<AnalyticsModule> GetChannelModules(IServerChannel channel);

    IReadOnlyList<AnalyticsDetectorSettings> GetChannelSettings(IServerChannel channel);

    IServerChannel? FindMatchingChannelRealtime(Marker sourceChannelMarker);

    IServerChannel? FindMatchingChannelArchive(Marker sourceChannelMarker);
}
