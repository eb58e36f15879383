using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// An analytics channel records nothing: there is no recording mode to set.
/// </summary>
internal sealed class NullRecordManager : IChannelRecordingModeManager
{
    public static NullRecordManager Instance { get; } = new();

    public bool CanCustomizeRecording => false;

    public bool CanCustomizeSubstream => false;

    public void LoadSettingsAsync(CancellationToken cancellationToken)
    {
    }

    public void Dispose()
    {
    }
}
