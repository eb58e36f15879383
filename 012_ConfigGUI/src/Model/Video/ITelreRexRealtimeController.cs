/*
 * Disposable controller for live video and audio processing. It has switches for pause and the
 * substream, and a cancellable async query of user events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ConfigGUI.Model.Video;

public interface ITelreRexRealtimeController : IDisposable
{
    void ProcessVideo();
    bool Pause { get; set; }
    bool UseSubstream { get; set; }
    Task ProcessAudioAsync();
    void StopAudioProcessAsync();
    Task<IReadOnlyList<IAutomationAction>> GetUserEventsAsync(CancellationToken cancellationToken);
}
