namespace TelreRex.Client.SDK;

/// <summary>
/// A channel as a list or a widget shows it, kept by its marker; the client's channel watcher fills
/// in the connected channel and whether and how it is analysed.
/// </summary>
public interface IChannelPresentation
{
    Marker Marker { get; }

    bool IsAnalyzing { get; set; }

    /// <summary>
    /// The channel is itself an analyser with video of its own.
    /// </summary>
    bool IsAnalyticsSource { get; set; }

    IReadOnlyList<AnalyticsModule> Modules { get; set; }

    /// <summary>
    /// The connected channel with this marker; null while there is none.
    /// </summary>
    void SetChannel(IServerChannel? channel);
}
