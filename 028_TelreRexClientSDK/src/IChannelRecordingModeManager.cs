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
}
