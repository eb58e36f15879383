/*
 * Manages a realtime video controller for a source Uri. It covers initialization, switches for
 * substream and pause, 3D state updates, starting and stopping the player, and a cancellable query
 * of user automation events. It also reports websocket use, video connection state and access.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

public interface IVideoControllerManager
{
    Model.Video.RealtimeControllerBase VideoRealtimeController { get; }

    void Initialize(Uri source);

    void SetSubStream(bool useSecondStream);

    bool IsPause { get; set; }
    bool WebSocketStreamUse { get; }
    bool? DominationVideoConnected { get; }
    bool NoAccessToVideo { get; set; }


    void TryUpdate3DState(bool state);
    void StartPlayer();
    void StopPlayer();
    Task<IReadOnlyList<Model.IAutomationAction>> GetUserEventsAsync(CancellationToken cancellationToken);

}
