/*
 * Wraps one underlying TelreRexChannel as an observable configurator model. On construction it
 * copies the channel's and the audio input's values into its own notifying properties, then keeps
 * them in step by listening to both objects' PropertyChanged events. GPIO input pins, output pins
 * and sensors are mirrored into synchronized collections built under the channel's GPIO locks and
 * exposed only through read-only views that share those locks. Most other members either forward a
 * call to the channel or hand the channel to a new settings, session or source object. ONVIF
 * preset, PTZ and reboot requests all run through DoOnvifRequest, which opens a short-lived camera
 * connection and translates camera exceptions, and Dispose detaches the handlers and releases the
 * mirrored collections.
 */
using Catel.Collections;
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.IPCamsDesc;
using TelreRex.Play;
using TelreRex.Settings.Media;
using TelreRex.Settings.Onvif;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using Onvif;
using Onvif.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using NET = TelreRex;

namespace TelreRex.Configurator.SDK.Models.Channels
{
    public class VideoChannel : NotifyObject, IVideoChannel
    {
        /// <summary>
        /// Compared with the channel's MediaType to derive IsStateAutoConnectToOnvifCamera, both in
        /// the constructor and whenever MediaType changes.
        /// </summary>
        private const byte AutoConnectToOnvifCameraMediaType = 82;

        /// <summary>
        /// Backing fields for the notifying properties below. Each is written only through its
        /// private setter, which goes through SetProperty, so they change only from the constructor
        /// snapshot or from the two change handlers.
        /// </summary>
        private string _name;
        private string _host;
        private uint _port;
        private bool _isEnabled;
        private bool _isAudioEnabled;
        private bool _isSignalLost;
        private bool _isSecondStreamEnabled;
        private bool _isStateAutoConnectToOnvifCamera;

        /// <summary>
        /// Mutable mirrors of the channel's GPIO lists, owned by this object and disposed in
        /// Dispose. Outside code sees them only through the read-only views InPins, Sensors and
        /// OutPins.
        /// </summary>
        private readonly SynchronizedObservableCollection<InPin, PinProperties> _inPins;
        private readonly SynchronizedObservableCollection<SensorBase, SensorProperties> _sensors;
        private readonly SynchronizedObservableCollection<OutPin, PinProperties> _outPins;

        /// <summary>
        /// Read straight from the wrapped channel on every access rather than cached, so it has no
        /// backing field and raises no change notification of its own.
        /// </summary>
        public int ChannelId => TelreRexChannel.ChannelID;

        public string Name
        {
            get { return _name; }
            private set { SetProperty(ref _name, value); }
        }

        public string Host
        {
            get { return _host; }
            private set { SetProperty(ref _host, value); }
        }

        public uint Port
        {
            get { return _port; }
            private set { SetProperty(ref _port, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set { SetProperty(ref _isEnabled, value); }
        }

        public bool IsAudioEnabled
        {
            get { return _isAudioEnabled; }
            private set { SetProperty(ref _isAudioEnabled, value); }
        }

        public bool IsSignalLost
        {
            get { return _isSignalLost; }
            private set { SetProperty(ref _isSignalLost, value); }
        }

        public bool IsSecondStreamEnabled
        {
            get { return _isSecondStreamEnabled; }
            private set { SetProperty(ref _isSecondStreamEnabled, value); }
        }

        public bool IsStateAutoConnectToOnvifCamera
        {
            get { return _isStateAutoConnectToOnvifCamera; }
            private set { SetProperty(ref _isStateAutoConnectToOnvifCamera, value); }
        }

        /// <summary>
        /// Forwards to the channel. The answer depends on the model descriptions the caller
        /// supplies, so it is a method rather than a cached property.
        /// </summary>
        public bool IsRTSP_H264(ICameraModelDescriptionsService modelsDescriptions)
            => TelreRexChannel.IsRTSP_H264(modelsDescriptions);

        /// <summary>
        /// Pass-through to the channel. Channel_PropertyChanged re-raises a change for it when the
        /// channel's IsAdam changes.
        /// </summary>
        public bool IsAdam => TelreRexChannel.IsAdam;

        /// <summary>
        /// Each view wraps the matching private collection together with the same GPIO sync root
        /// that guarded its construction.
        /// </summary>
        public ReadOnlySyncObservableCollection<InPin> InPins { get; }

        public ReadOnlySyncObservableCollection<SensorBase> Sensors { get; }
        public ReadOnlySyncObservableCollection<OutPin> OutPins { get; }

        /// <summary>
        /// Not null-checked in the constructor, so it holds whatever the caller passed, including
        /// null.
        /// </summary>
        public VideoServer Server { get; }

        /// <summary>
        /// Explicit interface member that exposes the same VideoServer instance through the
        /// IVideoServer type.
        /// </summary>
        IVideoServer IVideoChannel.Server => Server;

        /// <summary>
        /// The single source for everything this class reports or creates. It is set once in the
        /// constructor and never replaced.
        /// </summary>
        private TelreRexChannel TelreRexChannel { get; }

        /// <summary>
        /// Supplies IsAudioEnabled. It is watched with its own handler because the audio enabled
        /// state is read from this object, not from the channel.
        /// </summary>
        private AudioInputProperties AudioInput { get; }


        /// <summary>
        /// Throws ArgumentNullException when the channel or the audio input is null. The server is
        /// stored as given.
        /// </summary>
        public VideoChannel(TelreRexChannel telreRexChannel,
                            VideoServer videoServer,
                            AudioInputProperties audioInput)
        {
            TelreRexChannel = telreRexChannel ?? throw new ArgumentNullException(nameof(telreRexChannel));
            AudioInput = audioInput ?? throw new ArgumentNullException(nameof(audioInput));

            Server = videoServer;

            // Holding the in-pins sync root keeps any other code that takes the same lock from
            // changing the source list while the mirror is built from it. The factory ignores its
            // first argument and creates one InPin per PinProperties, passing that entry's
            // position in the channel's InPins list; for example, the third entry gets index 2.
            // The last delegate disposes each wrapper pin it is handed.
            lock (telreRexChannel.Gpio.InPinsSyncRoot)
            {
                _inPins = new SynchronizedObservableCollection<InPin, PinProperties>(
                    telreRexChannel.Gpio.InPins,
                    (_, properties) => properties.Select(p => new InPin(TelreRexChannel, p, TelreRexChannel.Gpio.InPins.IndexOf(p))),
                    pins => pins.ForEach(p => p.Dispose()));
            }
            InPins = new ReadOnlySyncObservableCollection<InPin>(_inPins, telreRexChannel.Gpio.InPinsSyncRoot);

            // Same pattern as the input pins, except that the factory takes only the properties
            // and turns each entry into a sensor through SensorBase.CreateSensor.
            lock (telreRexChannel.Gpio.SensorsSyncRoot)
            {
                _sensors = new SynchronizedObservableCollection<SensorBase, SensorProperties>(
                    telreRexChannel.Gpio.Sensors,
                    properties => properties.Select(p => SensorBase.CreateSensor(TelreRexChannel, p)),
                    pins => pins.ForEach(p => p.Dispose()));
            }
            Sensors = new ReadOnlySyncObservableCollection<SensorBase>(_sensors, telreRexChannel.Gpio.SensorsSyncRoot);

            // Output pins are mirrored like input pins, with each OutPin receiving its position in
            // the channel's OutPins list.
            lock (telreRexChannel.Gpio.OutPinsSyncRoot)
            {
                _outPins = new SynchronizedObservableCollection<OutPin, PinProperties>(
                    telreRexChannel.Gpio.OutPins,
                    (_, properties) => properties.Select(p => new OutPin(TelreRexChannel, p, TelreRexChannel.Gpio.OutPins.IndexOf(p))),
                    pins => pins.ForEach(p => p.Dispose()));
            }
            OutPins = new ReadOnlySyncObservableCollection<OutPin>(_outPins, telreRexChannel.Gpio.OutPinsSyncRoot);


            // Initial snapshot of the channel and audio state. After this, the handlers subscribed
            // below are what keep these properties current.
            Name = TelreRexChannel.Name;
            Host = TelreRexChannel.IPAddress;
            // The int-to-uint cast runs in C#'s default unchecked context, so a negative port
            // would wrap to a large value instead of throwing.
            Port = (uint)TelreRexChannel.Port;
            IsEnabled = TelreRexChannel.IsEnabled;
            IsAudioEnabled = AudioInput.IsEnabled;
            IsSignalLost = TelreRexChannel.IsSignalLost;
            IsSecondStreamEnabled = TelreRexChannel.HasSubstream;
            // True only when MediaType equals the constant exactly; any other value gives false.
            IsStateAutoConnectToOnvifCamera = TelreRexChannel.MediaType == AutoConnectToOnvifCameraMediaType;

            // Subscribing after the snapshot means the handlers only take over later updates. Both
            // subscriptions are removed in Dispose; while they remain, the channel and the audio
            // input hold references to this object.
            TelreRexChannel.PropertyChanged += Channel_PropertyChanged;
            AudioInput.PropertyChanged += AudioInput_PropertyChanged;
        }

        /// <summary>
        /// Detaches both handlers first, so no property change arrives during teardown. Then, for
        /// input pins, output pins and sensors in turn, it disposes the synchronized collection and
        /// afterwards every wrapper that collection still enumerates.
        /// </summary>
        public void Dispose()
        {
            this.TelreRexChannel.PropertyChanged -= this.Channel_PropertyChanged;
            this.AudioInput.PropertyChanged -= this.AudioInput_PropertyChanged;

            this._inPins.Dispose();
            foreach (var inPin in this._inPins)
            {
                inPin.Dispose();
            }

            this._outPins.Dispose();
            foreach (var outPin in this._outPins)
            {
                outPin.Dispose();
            }

            this._sensors.Dispose();
            foreach (var sensor in this._sensors)
            {
                sensor.Dispose();
            }
        }

        /// <summary>
        /// Only forwards to the channel. Any resulting IsEnabled change reaches this object through
        /// Channel_PropertyChanged, if the channel raises it.
        /// </summary>
        public void Enable()
        {
            TelreRexChannel.Enable();
        }

        /// <summary>
        /// Only forwards to the channel, like Enable.
        /// </summary>
        public void Disable()
        {
            TelreRexChannel.Disable();
        }


        /// <summary>
        /// Each call builds a new ChannelManualSettings over the same channel. The model
        /// descriptions, the connection-point callback and the reporter are passed through
        /// unchanged.
        /// </summary>
        public IChannelManualSettings CreateManualSettings(
            ICameraModelDescriptionsService modelsDescriptions,
            Func<TelreRexChannel, OnvifConnectionPointInfo> getOnvifConnectionPointSettings,
            IChannelManualSettingsReporter reporter)
        {
            return new ChannelManualSettings(TelreRexChannel, modelsDescriptions, getOnvifConnectionPointSettings, reporter);
        }

        /// <summary>
        /// Each call returns a new settings object built from the wrapped channel.
        /// </summary>
        public OnvifConnectionPointSettings CreateOnvifConnectionSettings()
        {
            return new OnvifConnectionPointSettings(TelreRexChannel);
        }

        public bool IsPPtzKindOfOnvif => TelreRexChannel.IsPPtzKindOfOnvif();

        public bool IsOnvif => TelreRexChannel.IsOnvif();

        /// <exception cref="Exception"/>
        public Task<IReadOnlyList<OnvifPrepositionTokenDescriptor>> GetOnvifPrepositionTokensAsync(
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Delegates the whole request to the channel. Trace receives progress text and the
            // token is forwarded unchanged.
            return TelreRexChannel.GetOnvifPrepositionTokensAsync(trace, cancellationToken);
        }

        /// <exception cref="Exception"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifConnectionPointSettingsException"/>
        public Task<OnvifNetworkAdapterSettings> CreateOnvifNetworkAdapterSettingsAsync(
            IOnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Unlike the preset, PTZ and reboot methods further down, these ONVIF settings
            // factories do not use DoOnvifRequest. Each passes the channel and connection point to
            // the target type's CreateAsync, which does its own request handling.
            return OnvifNetworkAdapterSettings.CreateAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        public Task<OnvifCameraImagingSettings> GetImagingSettingsAsync(
            IOnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Reads the camera's imaging settings through OnvifCameraImagingSettings.CreateAsync,
            // with the same channel, connection point, trace and token.
            return OnvifCameraImagingSettings.CreateAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task<IChannelOnvifSettings> CreateOnvifSettingsAsync(
            IOnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // The result is typed as the IChannelOnvifSettings interface even though
            // ChannelOnvifSettings builds it.
            return ChannelOnvifSettings.CreateAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task<OnvifCameraEncodersSettings> CreateOnvifCameraEncodersSettingsAsync(
            OnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Takes the concrete OnvifConnectionPointSettings rather than the interface, as do the
            // PTZ methods that follow.
            return OnvifCameraEncodersSettings.CreateAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="InvalidOperationException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task<OnvifCameraPresetTourSettings[]> AcquirePTZToursSettingsAsync(
            OnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Returns an array of tour settings built by OnvifCameraPresetTourSettings.CreateAsync
            // for this channel.
            return OnvifCameraPresetTourSettings.CreateAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="InvalidOperationException"/>
        public Task<OnvifCameraPresetTourSettings> CreateNewTourAsync(OnvifConnectionPointSettings connectionPoint,
                                                                      Action<string> trace,
                                                                      CancellationToken cancellationToken)
        {
            // Uses CreateNewAsync instead of CreateAsync, so the result describes a new tour
            // rather than tours read back from the camera.
            return OnvifCameraPresetTourSettings.CreateNewAsync(TelreRexChannel, connectionPoint, trace, cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="StrResException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task<IReadOnlyList<PTZPreset>> AcquirePresetsAsync(OnvifConnectionPointSettings connectionPoint,
                                                                  Action<string> trace,
                                                                  CancellationToken cancellationToken)
        {
            // The lambda's token parameter receives the token that DoOnvifRequest forwards, which
            // is the caller's token, so that same token reaches GetPresetsAsync.
            return DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    return await onvifConfig.GetPresetsAsync(cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="StrResException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task<string> SaveCurrentDevicePositionAsPresetAsync(string name,
                                                                   string token,
                                                                   OnvifConnectionPointSettings connectionPoint,
                                                                   Action<string> trace,
                                                                   CancellationToken cancellationToken)
        {
            // Name and token are captured by the lambda and sent inside the connection that
            // DoOnvifRequest opens. The returned string is passed back unchanged.
            return DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    return await onvifConfig.SaveCurrentDevicePositionAsPresetAsync(name, token, cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="StrResException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task RemovePresetsAsync(PTZPreset preset,
                                       OnvifConnectionPointSettings connectionPoint,
                                       Action<string> trace,
                                       CancellationToken cancellationToken)
        {
            // Uses the non-generic DoOnvifRequest overload because removing a preset yields no
            // value.
            return DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    await onvifConfig.RemovePresetsAsync(preset, cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="StrResException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public Task GoToPresetsAsync(PTZPreset preset,
                                     OnvifConnectionPointSettings connectionPoint,
                                     Action<string> trace,
                                     CancellationToken cancellationToken)
        {
            // Same shape as RemovePresetsAsync. The preset is captured, and the call runs inside
            // one short-lived connection.
            return DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    await onvifConfig.GoToPresetsAsync(preset, cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public async Task<OnvifPtzConfigOnCamera> AcquirePtzConfigOnCameraAsync(
            OnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Awaits the helper instead of returning its task. The result is the PTZ configuration
            // returned by GetPtzSettingsAsync.
            return await DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    return await onvifConfig.GetPtzSettingsAsync(cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <exception cref="QueryException"/>
        /// <exception cref="StrResException"/>
        /// <exception cref="OnvifRequestCompleteException"/>
        /// <exception cref="VideoChannelTemporaryIsNotAvailableException"/>
        /// <exception cref="OperationCanceledException"/>
        /// <exception cref="OnvifAuthenticationException"/>
        /// <exception cref="OnvifRequestFailureException"/>
        public async Task<string> OnvifCameraSystemRebootAsync(
            OnvifConnectionPointSettings connectionPoint,
            Action<string> trace,
            CancellationToken cancellationToken)
        {
            // Every call opens its own ONVIF connection, sends the reboot request and returns the
            // string that SystemRebootAsync gives back.
            return await DoOnvifRequest(
                async (onvifConfig, cancellationToken) =>
                {
                    return await onvifConfig.SystemRebootAsync(cancellationToken);
                },
                connectionPoint,
                trace,
                cancellationToken);
        }

        /// <summary>
        /// Builds an endpoint from the connection point, opens an OnvifCameraConfigurator for it,
        /// runs requestAction, and disposes the configurator once the request finishes or fails.
        /// UriBuilder defaults to the http scheme, and a missing ONVIF port becomes 80: with
        /// PortOnvif null the URI uses port 80, and with PortOnvif 8080 it uses 8080. An
        /// OnvifCameraException is replaced by the exception OnvifExceptionsTranslator returns; any
        /// other exception passes through unchanged.
        /// </summary>
        private async Task<TResponse> DoOnvifRequest<TResponse>(Func<OnvifCameraConfigurator, CancellationToken, Task<TResponse>> requestAction,
                                                                OnvifConnectionPointSettings connectionPoint,
                                                                Action<string> trace,
                                                                CancellationToken cancellationToken)
        {
            var builder = new UriBuilder { Host = connectionPoint.IP, Port = connectionPoint.PortOnvif ?? 80 };
            var uri = builder.Uri;
            var netCredentials = new NetworkCredential(connectionPoint.Login, connectionPoint.Password);

            using (var onvifConfig = new OnvifCameraConfigurator(TelreRexChannel, uri, netCredentials, trace))
            {
                try
                {
                    // ConfigureAwait(false) lets the continuation, including disposal of the
                    // configurator, run on any thread rather than on the caller's synchronization
                    // context.
                    return await requestAction(onvifConfig, cancellationToken)
                                    .ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (OnvifCameraException ex)
                {
                    throw OnvifExceptionsTranslator.Translate(ex);
                }
            }
        }

        /// <summary>
        /// Task-only twin of the generic overload, with identical endpoint, credential, disposal
        /// and exception-translation rules. A change to either overload has to be copied to the
        /// other to keep them consistent.
        /// </summary>
        private async Task DoOnvifRequest(Func<OnvifCameraConfigurator, CancellationToken, Task> requestAction,
                                                                            OnvifConnectionPointSettings connectionPoint,
                                                                            Action<string> trace,
                                                                            CancellationToken cancellationToken)
        {
            var builder = new UriBuilder { Host = connectionPoint.IP, Port = connectionPoint.PortOnvif ?? 80 };
            var uri = builder.Uri;
            var netCredentials = new NetworkCredential(connectionPoint.Login, connectionPoint.Password);

            using (var onvifConfig = new OnvifCameraConfigurator(TelreRexChannel, uri, netCredentials, trace))
            {
                try
                {
                    await requestAction(onvifConfig, cancellationToken)
                            .ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (OnvifCameraException ex)
                {
                    throw OnvifExceptionsTranslator.Translate(ex);
                }
            }
        }

        /// <summary>
        /// Like the factories after it, each call returns a new object bound to the wrapped
        /// channel. Nothing is cached, so two calls give two independent instances.
        /// </summary>
        public IVideoMessagesSource CreateVideoMessagesSource()
        {
            return new VideoMessagesSource(TelreRexChannel);
        }

        /// <summary>
        /// The caller's reporter is passed straight to the observer along with the channel.
        /// </summary>
        public VideoChannelStateObserver CreateStatisticObserver(VideoChannelStateObserver.IReporter reporter)
        {
            return new VideoChannelStateObserver(TelreRexChannel, reporter);
        }

        public ChannelRecordingSettings CreateChannelRecordingSettings()
        {
            return new Settings.ChannelRecordingSettings(TelreRexChannel);
        }

        public ChannelCommonSettings CreateCommonSettings()
        {
            return new ChannelCommonSettings(TelreRexChannel);
        }

        /// <summary>
        /// Only forwards to the channel. A resulting MediaType change, if raised, updates
        /// IsStateAutoConnectToOnvifCamera and raises IsOnvif through Channel_PropertyChanged.
        /// </summary>
        public void SetAutoConnectToOnvifCameraState()
        {
            TelreRexChannel.SetAutoConnectToOnvifCameraState();
        }

        /// <summary>
        /// Counterpart of SetAutoConnectToOnvifCameraState, forwarded to the channel in the same
        /// way.
        /// </summary>
        public void ResetAutoConnectToOnvifCameraState()
        {
            TelreRexChannel.ResetAutoConnectToOnvifCameraState();
        }


        /// <summary>
        /// Read from the channel's PTZ state on every access. This class raises no change
        /// notification for it.
        /// </summary>
        public string ActiveTourToken => TelreRexChannel.Ptz.ActiveTourToken;

        /// <summary>
        /// Only the active tour token is set on the settings object before it is applied. The
        /// settings go through the wrapped channel's own Server, not through this object's Server
        /// property, and suppressReconnection is forwarded to ApplySettingsAsync.
        /// </summary>
        public Task SaveActiveTourToken(string token, Action<string> trace, CancellationToken cancellationToken,
                                        bool suppressReconnection = false)
        {
            var settings = new PresetToursTokensOnServer(TelreRexChannel) { ActiveTourToken = token };
            return this.TelreRexChannel.Server.ApplySettingsAsync(settings, trace, suppressReconnection, cancellationToken);
        }


        /// <summary>
        /// Pass-through to the channel. Channel_PropertyChanged re-raises a change for it when the
        /// channel's IsPtz changes.
        /// </summary>
        public bool IsPtz => TelreRexChannel.IsPtz;

        /// <exception cref="VideoChannelIsNotPtzException"/>
        public OnvifPTZSession AcquireOnvifPTZSession(Action<string> trace)
        {
            // The session is built directly over the channel. The documented exception covers
            // channels that are not PTZ.
            return new OnvifPTZSession(TelreRexChannel, trace);
        }

        /// <exception cref="VideoChannelIsNotPtzException"/>
        /// <exception cref="IpPTZSessionIsUnsupportedForChannel"/>
        /// <exception cref="IpPTZSessionCreationError"/>
        /// <exception cref="FtpRequestFailedException"/>
        public NET.ptz.IPTZSession AcquireIpPTZSession(Action<string> trace)
        {
            // Asks the channel for its own PTZ session, passing null as the second argument.
            return TelreRexChannel.AcquirePTZSession(trace, null);
        }


        /// <exception cref="VideoChannelIsNotPlayingException"/>
        public Task<AudioProvider> SubscribeToAudioAsync(CancellationToken cancellationToken)
        {
            // AudioProvider performs the subscription over the channel. The documented exception
            // covers a channel that is not playing.
            return AudioProvider.SubscribeAsync(TelreRexChannel, cancellationToken);
        }


        /// <summary>
        /// Maps each channel property name to the wrapper property it feeds; names not listed are
        /// ignored. Copied values go through the private setters, while IsAdam and IsPtz are
        /// computed from the channel and so only get a re-raised notification.
        /// </summary>
        private void Channel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(TelreRexChannel.Name):
                    Name = TelreRexChannel.Name;
                    break;

                case nameof(TelreRexChannel.IsEnabled):
                    IsEnabled = TelreRexChannel.IsEnabled;
                    break;

                case nameof(TelreRexChannel.IsSignalLost):
                    IsSignalLost = TelreRexChannel.IsSignalLost;
                    break;

                case nameof(TelreRexChannel.HasSubstream):
                    IsSecondStreamEnabled = TelreRexChannel.HasSubstream;
                    break;

                case nameof(TelreRexChannel.IPAddress):
                    Host = TelreRexChannel.IPAddress;
                    break;

                case nameof(TelreRexChannel.Port):
                    Port = (uint)TelreRexChannel.Port;
                    break;

                // Besides recalculating the auto-connect state from the constant, this case raises
                // a notification for IsOnvif, which is read from the channel on each access.
                case nameof(TelreRexChannel.MediaType):
                    IsStateAutoConnectToOnvifCamera = TelreRexChannel.MediaType == AutoConnectToOnvifCameraMediaType;
                    OnPropertyChanged(nameof(IsOnvif));
                    break;

                case nameof(TelreRexChannel.IsAdam):
                    OnPropertyChanged(nameof(IsAdam));
                    break;

                case nameof(TelreRexChannel.IsPtz):
                    OnPropertyChanged(nameof(IsPtz));
                    break;
            }
        }

        /// <summary>
        /// Only IsEnabled is mirrored from the audio input; all other property changes are ignored.
        /// </summary>
        private void AudioInput_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(AudioInput.IsEnabled))
            {
                IsAudioEnabled = AudioInput.IsEnabled;
            }
        }
    }
}
