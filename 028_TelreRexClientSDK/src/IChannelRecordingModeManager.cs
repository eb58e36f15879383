using System;
using System.Threading;

namespace TelreRex.Client.SDK;

/// <summary>
/// Recording mode settings for a channel; check the Can flags before customizing.
/// </summary>
public interface IChannelRecordingModeManager : IDisposable
{
    bool CanCustomizeRecording { get; }
    bool CanCustomizeSubstream { get; }
    void LoadSettingsAsync(CancellationToken cancellationToken);

    /// <summary>
    /// The channel whose recording this manager watches (null where the server names none).
    /// </summary>
    IServerChannel? Channel { get; }

    /// <summary>
    /// The index of the schedule's time zone that is now in force.
    /// </summary>
    event EventHandler<int>? CurrentTimezoneChanged;
    event EventHandler<VideoRecordingMode>? PermanentRecordingModeChanged;
    event EventHandler<VideoRecordingMode>? MotionRecordingModeChanged;
    VideoRecordingMode GetPermanentRecordingModeForCurrentTimezone();
    VideoRecordingMode GetMotionRecordingModeForCurrentTimezone();

    /// <summary>
    /// Overrides the schedule's permanent recording until RestorePermanentRecordingMode.
    /// </summary>
    void SetPermanentRecordingMode(VideoRecordingMode mode);
    void RestorePermanentRecordingMode();
}
