namespace TelreRex.Client.SDK;

/// <summary>
/// A channel of an analytics server: it analyses the video of another channel (ExternalSource) with
/// its modules, set up by its detector settings.
/// </summary>
public interface IAnalyzer : IServerChannel
{
    /// <summary>
    /// The marker of the video channel analysed; null when none is set.
    /// </summary>
    Marker ExternalSource { get; }

    IReadOnlyList<AnalyticsModule> Modules { get; }

    IReadOnlyList<AnalyticsDetectorSettings> Settings { get; }
}
