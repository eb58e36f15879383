/*
 * Describes a disposable video source that returns one VideoFrame per QueryFrame call. It also
 * exposes its open state, statistics and a settable logger, and is set up from source preferences
 * and channel automation settings.
 */
using TelreRex.Analytics.Core.Diagnostic;
using Microsoft.Extensions.Logging;
using System;

namespace TelreRex.Analytics.Core;

public interface IVideoSource : IDisposable
{
    string ConnectionPoint { get; }
    string UniqueLocation { get; }
    bool IsOpen { get; }

    VideoSourceStatistics Statistics { get; }

    VideoFrame QueryFrame();
    ILogger Logger { get; set; }
    void Configure(VideoSourcePreferences preferences);
    void ConfigureAutomation(ChannelAutomationSettings channelAutomation);
}
