/*
 * Contract for a video channel on a video server. It exposes pins and sensors as read-only
 * synchronized collections, enable and disable switches, and many ONVIF operations. It also has
 * factory methods that build settings models, a message source, a statistics observer and a PTZ
 * session. The async ONVIF calls all take a trace callback and a cancellation token.
 */
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.IPCamsDesc;
using TelreRex.Play.Video;
using TelreRex.UICommon.Collections;
using System.Collections.Generic;

namespace TelreRex.Configurator.SDK.Models.Channels;

/// <summary>
/// Disposable, so whoever holds a channel must dispose it.
/// </summary>
public interface IVideoChannel : IChannel, IDisposable
{
    IVideoServer Server { get; }

    ReadOnlySyncObservableCollection<InPin> InPins { get; }
    ReadOnlySyncObservableCollection<OutPin> OutPins { get; }
    ReadOnlySyncObservableCollection<SensorBase> Sensors { get; }

    bool IsAudioEnabled { get; }
    /// <summary>
    /// Enable and Disable change state that IsEnabled reports.
    /// </summary>
    void Enable();
    void Disable();

    bool IsSecondStreamEnabled { get; }

    /// <summary>
    /// The model descriptions service is passed in on each call rather than held by the channel.
    /// </summary>
    bool IsRTSP_H264(ICameraModelDescriptionsService modelsDescriptions);

    bool IsPPtzKindOfOnvif { get; }

    bool IsOnvif { get; }
    Task<IReadOnlyList<OnvifPrepositionTokenDescriptor>> GetOnvifPrepositionTokensAsync(Action<string> trace, CancellationToken cancellationToken);
    /// <summary>
    /// Preset calls take an explicit connection point instead of reading one from the channel.
    /// </summary>
    Task<IReadOnlyList<global::Onvif.Services.PTZPreset>> AcquirePresetsAsync(OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken);
    /// <summary>
    /// Returns a string produced by saving the current position under the given name and token.
    /// </summary>
    Task<string> SaveCurrentDevicePositionAsPresetAsync(string name, string token, OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken);
    Task RemovePresetsAsync(global::Onvif.Services.PTZPreset preset, OnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken);

    OnvifConnectionPointSettings CreateOnvifConnectionSettings();
    /// <summary>
    /// These two async factories build network adapter and channel ONVIF settings from a supplied
    /// connection point.
    /// </summary>
    Task<OnvifNetworkAdapterSettings> CreateOnvifNetworkAdapterSettingsAsync(IOnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken);
    Task<IChannelOnvifSettings> CreateOnvifSettingsAsync(IOnvifConnectionPointSettings connectionPoint, Action<string> trace, CancellationToken cancellationToken);
    /// <summary>
    /// Needs a callback that maps a TelreRexChannel to its ONVIF connection point info, and a
    /// reporter that receives errors and trace text.
    /// </summary>
    IChannelManualSettings CreateManualSettings(ICameraModelDescriptionsService modelsDescriptions, Func<TelreRexChannel, OnvifConnectionPointInfo> getOnvifConnectionPointSettings, IChannelManualSettingsReporter reporter);

    /// <summary>
    /// Returns a disposable source that must be started before it yields messages.
    /// </summary>
    IVideoMessagesSource CreateVideoMessagesSource();

    /// <summary>
    /// The observer reports through the nested IReporter passed in.
    /// </summary>
    VideoChannelStateObserver CreateStatisticObserver(VideoChannelStateObserver.IReporter reporter);

    ChannelRecordingSettings CreateChannelRecordingSettings();
    ChannelCommonSettings CreateCommonSettings();

    /// <summary>
    /// The flag is changed only by the set and reset pair below.
    /// </summary>
    bool IsStateAutoConnectToOnvifCamera { get; }
    void SetAutoConnectToOnvifCameraState();
    void ResetAutoConnectToOnvifCameraState();

    bool IsPtz { get; }
    /// <summary>
    /// Returns an ip PTZ session, with trace text going to the callback.
    /// </summary>
    ptz.IPTZSession AcquireIpPTZSession(Action<string> trace);

    /// <summary>
    /// Async and cancellable, yielding an AudioProvider.
    /// </summary>
    Task<AudioProvider> SubscribeToAudioAsync(CancellationToken token);
}
