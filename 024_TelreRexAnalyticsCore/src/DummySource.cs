/*
 * Implements IVideoSource as a source that reports itself open, ignores all configuration and
 * never yields a frame; disposing it only logs, and only when Logger is set.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core.Diagnostic;
using System;

namespace TelreRex.Analytics.Core;

public class DummySource : IVideoSource
{
    public string? ConnectionPoint { get; set; }
    public string? UniqueLocation { get; set; }

    public bool IsOpen { get; } = true;
    public bool CanSetPosition {get;}
    public VideoSourceStatistics Statistics { get; } = new(TimeSpan.Zero);
    public ILogger? Logger { get; set; }

    public void Configure(VideoSourcePreferences preferences)
    {
    }

    public void ConfigureAutomation(ChannelAutomationSettings channelAutomation)
    {
    }

    /// <summary>
    /// Always null, so a caller reading frames gets nothing.
    /// </summary>
    public VideoFrame? QueryFrame()
    {
        return null;
    }

    public void Dispose()
    {
        Logger?.LogInformation("DummySource disposed");
    }
}
