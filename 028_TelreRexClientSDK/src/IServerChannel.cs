/*
 * One channel on a server: its name, hierarchy, owner server, id, state and capability flags, and
 * permission flags. It creates realtime, PTZ, recording, recording-mode and appearance sessions,
 * and exposes GPIO and an event distributor.
 */
using System;
using System.ComponentModel;

namespace TelreRex.Client.SDK;

public interface IServerChannel : IUniqueMarked, IMarked, INotifyPropertyChanged
{
    string Name { get; }
    Hierarchy Hierarchy { get; }
    IServer Server { get; }
    int ChannelID { get; }
    bool IsEnabled { get; }
    bool IsNoSignal { get; }
    bool HasSubstream { get; }
    bool HasAlarm { get; }
    bool HasAudio { get; }
    bool IsAdam { get; }
    TelreRex.Play.Video.RotationMode RotationMode { get; }
        
    bool CanRealtimeVideo { get; }
    bool CanControlCamera { get; }
    bool CanReadArchive { get; }
    bool CanSetup { get; }
    bool CanRealtimeAudio { get; }
    bool CanReadAudioArchive { get; }
    bool CanReadLog { get; }
    IChannelInteraction CreateRealtimeSubscription();


    IEventDistributor GetEventDistributor();


    bool IsPtz { get; }
    /// <summary>
    /// trace receives the session's log text.
    /// </summary>
    IPtzSession StartPtzSession(Action<string> trace);

    bool IsAudioTransmitter { get; } 
    IRecordingSession StartRecordingSession();
        
    ICameraGpio Gpio { get; }
        
    /// <summary>
    /// Both manager factories take a log callback, and both returned managers are disposable.
    /// </summary>
    IChannelRecordingModeManager CreateRecordingModeManager(Action<string> log);
    IChannelAppearanceManager CreateChannelAppearanceManager(Action<string> log);
}
