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

    public void Dispose()
    {
    }
}
