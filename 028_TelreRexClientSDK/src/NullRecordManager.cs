namespace TelreRex.Client.SDK;

/// <summary>
/// The recording mode of a channel whose server lets the client change none of it.
/// </summary>
public sealed class NullRecordManager : IChannelRecordingModeManager
{
    public static NullRecordManager Instance { get; } = new();

    private NullRecordManager()
    {
    }

    public bool CanCustomizeRecording => false;

    public bool CanCustomizeSubstream => false;

    public void LoadSettingsAsync(CancellationToken cancellationToken)
    {
    }

    public IServerChannel? Channel => null;

    // Nothing is recorded and nothing changes, so these events never fire.
    public event EventHandler<int>? CurrentTimezoneChanged { add { } remove { } }

    public event EventHandler<VideoRecordingMode>? PermanentRecordingModeChanged { add { } remove { } }

    public event EventHandler<VideoRecordingMode>? MotionRecordingModeChanged { add { } remove { } }

    public VideoRecordingMode GetPermanentRecordingModeForCurrentTimezone() => VideoRecordingMode.Disabled;

    public VideoRecordingMode GetMotionRecordingModeForCurrentTimezone() => VideoRecordingMode.Disabled;

    public void SetPermanentRecordingMode(VideoRecordingMode mode)
    {
    }

    public void RestorePermanentRecordingMode()
    {
    }

    public void Dispose()
    {
    }
}
