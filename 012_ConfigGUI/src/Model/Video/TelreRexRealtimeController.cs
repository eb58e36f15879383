/*
 * Streams a live channel from a server, reached through a shared ServerConnectManager, into the
 * base pipeline and the audio listeners. The constructor parses the host, port, credentials,
 * channel number and substream flag from the URI. ProcessVideo marks processing active, fires a
 * throttled connection attempt through PlayVideoAsync and starts the base pipeline. Start
 * subscribes to the channel's video, audio and analytics and to server events, and Unsubscribe
 * detaches all of them. A server disconnect unsubscribes and schedules a reconnect if the stream
 * was open; a camera disconnect closes everything. Connecting, closing and disconnect handling are
 * serialized on _syncRoot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using JetBrains.Annotations;
using TelreRex;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRexServer = TelreRex.TelreRexServer;
using PixelFormat = System.Windows.Media.PixelFormat;
using ConfigGUI.Utils;
using Buffer = System.Buffer;
using ConfigGUI.Services;
using TelreRex.UICommon;
using AacDecode = TelreRex.Exporter.Codec.MediaDecoder.AacContainerPacketParser;

namespace ConfigGUI.Model.Video
{
    public sealed class TelreRexRealtimeController : RealtimeControllerBase
    {
        private readonly ServerConnectManager _serverConnectManager;
        private volatile bool _pause;
        /// <summary>
        /// Holds the substream choice until a subscription exists; Start copies it onto each new
        /// subscription.
        /// </summary>
        private bool _useSubstream;

        private RealtimeVideoSubscription _sub;
        /// <summary>
        /// Stopwatch timestamp of the last connection attempt, used by PlayVideoAsync to space
        /// attempts at least 8 seconds apart.
        /// </summary>
        private long _lastConnect;
        private bool _isConnecting;
        private bool _isProcess;
        private string _host;
        private ushort _port;
        private string _username;
        private string _password;
        private int _channelID;
        private AudioPipelineBase _audioPipeline;
        /// <summary>
        /// Closes the audio subscriber opened in Start; Unsubscribe clears it before invoking it,
        /// so it runs at most once.
        /// </summary>
        private Action _audioUnsubscribe;

        public override event EventHandler<IAudioMessage> NewAudioPacket;
        public override event EventHandler ConnectionFailed;

        private readonly Stopwatch _watch = new Stopwatch();
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Raised with the sample rate and decoded samples each time the audio pipeline calls
        /// OnAudioDecoded.
        /// </summary>
        public event EventHandler<(int sampleRate, byte[] Audio)> AudioDecoded;

        public override bool UseSubstream
        {
            get => _useSubstream;
            set
            {
                // Applied at once to a live subscription; otherwise kept for the next Start.
                _useSubstream = value;
                if (_sub != null)
                    _sub.UseSubstream = value;
            }
        }

        public override bool Pause
        {
            get => _pause;
            set
            {
                _pause = value;
                if (_pause)
                {
                    _pipeline?.Suspend();
                }
                else
                {
                    // ClearFrames runs before Unsuspend, so the pipeline resumes without frames
                    // queued earlier.
                    ClearFrames();
                    _pipeline?.Unsuspend();
                }
            }
        }

        public Action<bool> Notify3DState { get; internal set; }

        public TelreRexRealtimeController(
            Uri uri,
            IVisualConnector visualLayer,
            [NotNull] ServerConnectManager serverConnectManager)
            : base(visualLayer)
        {
            _serverConnectManager = serverConnectManager ?? throw new ArgumentNullException(nameof(serverConnectManager));

            _serverConnectManager.Connected += OnServerConnected;

            Setup(uri);
        }

        /// <summary>
        /// Port defaults to 7000 when the URI has none. The path and query give the channel and
        /// substream flag: "/3?substream" is channel 3 with the substream on, "/3?x" is channel 3
        /// with it off, and "/" or an empty path is channel 0. A non-numeric channel makes
        /// int.Parse throw out of the constructor.
        /// </summary>
        private void Setup(Uri uri)
        {
            var wholeHost = uri.Host;
            ushort port = (ushort)(uri.Port > 0 ? uri.Port : 7000);
            uri.GetUsernamePassword(out var username, out var password);
            int channel;
            bool useSubstream;
            var path = uri.PathAndQuery;
            path = path.TrimStart('/');

            var sepIndex = path.IndexOf('?');
            if (sepIndex >= 0)
            {
                useSubstream = path.Substring(sepIndex + 1) == "substream";
                channel = int.Parse(path.Substring(0, sepIndex));
            }
            else
            {
                channel = int.Parse(string.IsNullOrEmpty(path) ? "0" : path);
                useSubstream = false;
            }
            _host = wholeHost;
            _port = port;
            _username = username;
            _password = password;
            _channelID = channel;
            _useSubstream = useSubstream;
        }

        /// <summary>
        /// The address and credentials that the source URI gives.
        /// </summary>
        public CameraConnectionSettings GetCameraSetting() => new(_host, _port, _username, _password);

        private void Server_NewMedia(object sender, MediaPacket packet)
        {
        }

        /// <summary>
        /// Only CanConnect changes are handled. Availability is raised together with the channel's
        /// realtime capability when the channel index is within the server's channel list.
        /// </summary>
        private void Server_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var server = (TelreRexServer)sender;

            switch (e.PropertyName)
            {
                case nameof(server.CanConnect):
                    if (_channelID >= 0 && _channelID < server.Channels.Count)
                        RaiseAvailabilityChanged(server.CanConnect, server.Channels[_channelID].CanRealtimeVideo);
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI dispatcher. Dispatcher.Invoke returns the task of the async lambda, and
        /// the outer await waits for it. PlayVideoAsync still applies its own guards and throttle
        /// after the manager reconnects.
        /// </summary>
        private async Task Reconnect()
        {
            await Application.Current.Dispatcher.Invoke(async () =>
            {
                await _serverConnectManager.Reconnect().ConfigureAwait(false);
                await PlayVideoAsync(CancellationToken.None).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// A reconnect is scheduled only if the stream was open at that moment. IsOpen is then set
        /// to false, so a repeated disconnect does not schedule another one.
        /// </summary>
        private void Server_Disconnected(object sender, DisconnectedEventArgs e)
        {
            ChangeStatus(ViewModel.ConnectionStatusType.ServerTurnOff, "СЕРВЕР ОТКЛЮЧЕН");
            lock (_syncRoot)
            {
                OnServerDisconnected();
                if (IsOpen)
                {
                    TaskWatcher.BreakIfFailed(Reconnect());
                }

                IsOpen = false;
            }
        }

        /// <summary>
        /// ObjectDisposedException thrown while detaching from already disposed objects is ignored.
        /// </summary>
        private void OnServerDisconnected()
        {
            try
            {
                Unsubscribe();
            }
            catch (ObjectDisposedException e)
            {

            }
        }

        /// <summary>
        /// Tears down in order: the audio subscriber, then the video subscription and its channel
        /// handlers, then the server handlers. Each part checks for null first, so repeated calls
        /// do nothing extra.
        /// </summary>
        private void Unsubscribe()
        {
            var audioUnsubscribe = _audioUnsubscribe;
            _audioUnsubscribe = null;
            audioUnsubscribe?.Invoke();

            if (_sub != null)
            {
                _sub.NewMedia -= Sub_NewMedia;
                _sub.PropertyChanged -= Sub_PropertyChanged;
                _sub.Disconnected -= Sub_Disconnected;
                _sub.ParentChannel.PropertyChanged -= ParentChannel_PropertyChanged;
                _sub.ParentChannel.VideoAnalytics -= Channel_VideoAnalytics;
                _sub.Close();
                _sub = null;
            }

            if (_serverConnectManager?.Server != null)
            {
                _serverConnectManager.Server.NewMedia -= Server_NewMedia;
                _serverConnectManager.Server.PropertyChanged -= Server_PropertyChanged;
                _serverConnectManager.Server.Disconnected -= Server_Disconnected;
            }
        }

        /// <summary>
        /// Shared by the video subscription and the audio subscriber. Images go to the base queue
        /// and audio is wrapped and raised as NewAudioPacket; other packet types are dropped.
        /// </summary>
        private void Sub_NewMedia(object sender, MediaPacket packet)
        {
            if (packet is TelreRexImage image)
            {
                Enqueue(image);
                return;
            }
            if (packet is TelreRexAudio audio)
            {
                var audioMes = new AudioMessage(audio);
                NewAudioPacket?.Invoke(this, audioMes);
                return;

            }
        }

        private void Channel_VideoAnalytics(object sender, VideoAnalyticsPacket packet)
        {
            // Only single-frame depth maps are queued, with the packet's extra data cast to
            // DepthData.
            if (packet.EventType == AnalyticsEventType.DepthMapOneFrame)
            {
                Enqueue(new DepthVideoMessage((DepthData)packet.ExtraData, packet, true));
            }
        }

        private void Sub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void Sub_Disconnected(object sender, DisconnectedEventArgs e)
        {
            Close();
            ChangeStatus(ViewModel.ConnectionStatusType.CameraTurnOff, "КАМЕРА ОТКЛЮЧЕНА");
        }

        private void OnAudioDecoded(IAudioMessage packet,byte[] samples)
        {
            AudioDecoded?.Invoke(this, (packet.SampleRate, samples));
        }

        /// <summary>
        /// Stops the pipeline, detaches all subscriptions and drops queued frames under the same
        /// lock as connecting, then marks the stream closed.
        /// </summary>
        private void Close()
        {
            lock (_syncRoot)
            {
                TaskWatcher.BreakIfFailed(_pipeline.StopAsync());
                Unsubscribe();
                ClearFrames();
                IsOpen = false;
            }
        }

        /// <summary>
        /// Maps the server's codec enum to the decoding enum. Values without a listed mapping,
        /// including any unknown value, give Unknown.
        /// </summary>
        private static TelreRex.Play.Decoding.AudioCodecType ToCodecType(TelreRex.AudioCodecType audioCodecType)
        {
            switch (audioCodecType)
            {
                case TelreRex.AudioCodecType.Unknown:
                    return TelreRex.Play.Decoding.AudioCodecType.Unknown;
                case TelreRex.AudioCodecType.G711uLaw:
                    return TelreRex.Play.Decoding.AudioCodecType.G711ULaw;
                case TelreRex.AudioCodecType.G711ALaw:
                    return TelreRex.Play.Decoding.AudioCodecType.Unknown;
                case TelreRex.AudioCodecType.G726:
                    return TelreRex.Play.Decoding.AudioCodecType.G726;
                case TelreRex.AudioCodecType.ADPCM:
                    return TelreRex.Play.Decoding.AudioCodecType.ADPCM;
                case TelreRex.AudioCodecType.Raw:
                    return TelreRex.Play.Decoding.AudioCodecType.Raw;
                case TelreRex.AudioCodecType.MPEG1Layer2:
                    return TelreRex.Play.Decoding.AudioCodecType.Mpeg1Layer2;
                case TelreRex.AudioCodecType.MPEG1Layer3:
                    return TelreRex.Play.Decoding.AudioCodecType.Mpeg1Layer3;
                case TelreRex.AudioCodecType.MPEG2Layer3:
                    return TelreRex.Play.Decoding.AudioCodecType.Mpeg2Layer3;
                case TelreRex.AudioCodecType.DTS:
                    return TelreRex.Play.Decoding.AudioCodecType.Unknown;
                case TelreRex.AudioCodecType.ACC:
                    return TelreRex.Play.Decoding.AudioCodecType.ACC;
                case TelreRex.AudioCodecType.WMA:
                    return TelreRex.Play.Decoding.AudioCodecType.WMA;
                case TelreRex.AudioCodecType.MPEG4AAC:
                    return TelreRex.Play.Decoding.AudioCodecType.MPEG4AAC;
                default:
                    return TelreRex.Play.Decoding.AudioCodecType.Unknown;
            }
        }

        public override async Task<IReadOnlyList<IAutomationAction>> GetUserEventsAsync(CancellationToken cancellationToken)
        {
            // Polls every 100 ms until the server is connected; cancelling throws out of
            // Task.Delay.
            while (!_serverConnectManager.ServerConnected)
            {
                await Task.Delay(100, cancellationToken);
            }

            var events = await _serverConnectManager.Server.Automation.GetAllEventsAsync(cancellationToken).ConfigureAwait(false);
            var macros = await _serverConnectManager.Server.Automation.GetAllMacrosAsync(cancellationToken).ConfigureAwait(false);
            // Each user event takes the name of the macro whose ID matches its MacrosID. Events
            // with no match or an empty name are dropped.
            return events.UserEvents.Select(x => new RaiseEventAction
            {
                ID = x.UserEventID,
                Access = x.Access,
                Name = macros.FirstOrDefault(m => m.ID == x.MacrosID)?.Name
            }).Where(a => !string.IsNullOrEmpty(a.Name)).ToList();

        }

        public override async Task PlayVideoAsync(CancellationToken cancellationToken)
        {
            // The one-millisecond delay makes the rest run asynchronously, on the thread pool
            // because of ConfigureAwait(false), rather than inside the caller.
            await Task.Delay(1, cancellationToken).ConfigureAwait(false);

            lock (_syncRoot)
            {
                if (!_isProcess)
                    return;

                // Skips the attempt while one is running, while the stream is open, or within 8
                // seconds of the last attempt. For example, an attempt at 0 s blocks calls at 5 s,
                // and a call at 9 s proceeds.
                if ((_isConnecting || IsOpen) ||
                    (Stopwatch.GetTimestamp() - _lastConnect < 8 * Stopwatch.Frequency))
                    return;

                // Stamped before the server check, so an attempt made while the server is down
                // still starts a new 8-second window.
                _lastConnect = Stopwatch.GetTimestamp();

                _isConnecting = true;
                IsOpen = false;
                try
                {
                    // подписываемся на изменения сервера
                    if (!_serverConnectManager.ServerConnected)
                        return;
                    // Start runs inside the lock. Its exceptions become a ServerTurnOff status
                    // plus ConnectionFailed, and finally clears _isConnecting even on the early
                    // returns.
                    Start(cancellationToken);
                    return;
                }
                catch (SocketException e)
                {
                    ChangeStatus(ViewModel.ConnectionStatusType.ServerTurnOff, "Сервер не доступен");
                    ConnectionFailed?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    ChangeStatus(ViewModel.ConnectionStatusType.ServerTurnOff, "Ошибка подключения к серверу");
                    ConnectionFailed?.Invoke(this, EventArgs.Empty);
                }
                finally
                {
                    _watch.Restart();
                    _isConnecting = false;
                }
            }
        }

        /// <summary>
        /// If the manager gives no subscription, only the server handlers are attached. The audio
        /// subscriber connects without being awaited, while the video connect is waited on
        /// synchronously with the token. A successful connect marks the stream open and sets Pause
        /// to false, which clears stale frames and resumes the pipeline.
        /// </summary>
        private void Start(CancellationToken cancellationToken)
        {
            // подписываемся на видео поток
            _sub = _serverConnectManager.GetSubscription(_channelID);
            if (_sub != null)
            {
                _sub.NewMedia += Sub_NewMedia;

                _sub.PropertyChanged += Sub_PropertyChanged;
                _sub.Disconnected += Sub_Disconnected;
                _sub.ParentChannel.PropertyChanged += ParentChannel_PropertyChanged;
                _sub.ParentChannel.VideoAnalytics += Channel_VideoAnalytics;
                _sub.ParentChannel.DetectorNotifications = TelreRex.Messaging.DetectorSubscriptionMode.SetZones;

                var subscriber = _sub.ParentChannel.SubscribeAudio();
                subscriber.NewMedia += Sub_NewMedia;
                _audioUnsubscribe = () =>
                {
                    subscriber.NewMedia -= Sub_NewMedia;
                    subscriber.Close();
                };
                subscriber.ConnectAsync(CancellationToken.None);

                _sub.UseSubstream = _useSubstream;
                _sub.ConnectAsync(cancellationToken).Wait(cancellationToken);
                ChangeStatus(ViewModel.ConnectionStatusType.Ok, "УСПЕШНОЕ ПОДКЛЮЧЕНИЕ К СЕРВЕРУ И КАМЕРЕ");
                IsOpen = true;
                Pause = false;
            }

            if (!(_serverConnectManager.Server is {} server))
                return;

            server.NewMedia += Server_NewMedia;

            server.PropertyChanged += Server_PropertyChanged;
            server.Disconnected += Server_Disconnected;
        }

        /// <summary>
        /// Enabled and signal changes both move the status. A disabled camera with a signal shows
        /// CameraTurnOff. Lost signal on an enabled camera shows NoVideoSignal. Signal present on
        /// an enabled camera shows Ok. The other combinations leave the status unchanged.
        /// </summary>
        private void ParentChannel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var channel = (TelreRexChannel)sender;

            switch (e.PropertyName)
            {
                case nameof(channel.CanRealtimeVideo):
                    RaiseAvailabilityChanged(channel.Server.CanConnect, channel.CanRealtimeVideo);
                    break;
                case nameof(channel.IsEnabled):
                    if (!channel.IsSignalLost && !channel.IsEnabled)
                        ChangeStatus(ViewModel.ConnectionStatusType.CameraTurnOff, string.Empty);
                    else if (!channel.IsSignalLost && channel.IsEnabled)
                        ChangeStatus(ViewModel.ConnectionStatusType.Ok, string.Empty);
                    break;
                case nameof(channel.IsSignalLost):
                    if (channel.IsSignalLost && channel.IsEnabled)
                    {
                        ChangeStatus(ViewModel.ConnectionStatusType.NoVideoSignal, string.Empty);
                    }
                    else if (!channel.IsSignalLost && channel.IsEnabled)
                        ChangeStatus(ViewModel.ConnectionStatusType.Ok, string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Subscribes on every Connected event from the manager, bypassing the guards and throttle
        /// of PlayVideoAsync.
        /// </summary>
        private void OnServerConnected(object sender, EventArgs e)
        {
            Start(CancellationToken.None);
        }

        public override void ProcessVideo()
        {

            if (_isProcess)
                return;

            _isProcess = true;
            ChangeStatus(ViewModel.ConnectionStatusType.Connecting, "ПОДКЛЮЧЕНИЕ");
            // The connection task is not awaited, so the pipeline starts and the Ok status is set
            // before the connection finishes. Notify3DState fires only if a subscription already
            // exists at this point.
            PlayVideoAsync(CancellationToken.None).GetAwaiter();
            _pipeline.Start(_visualLayer);

            ChangeStatus(ViewModel.ConnectionStatusType.Ok, "ОК");
            if (_sub != null)
                Notify3DState?.Invoke(_sub.ParentChannel.Is3DChannel());
        }

        public override Task ProcessAudioAsync()
        {
            // Builds a new pipeline on each call; the returned task is its sound-handling loop.
            _audioPipeline = CreatePipeline();
            return _audioPipeline.ExecuteSoundHandleAsync(OnAudioDecoded);
        }

        public override void StopAudioProcessAsync()
        {
            _audioPipeline?.Dispose();
            _audioPipeline = null;
        }

        /// <summary>
        /// The Connected handler is removed before Close so that a later connect cannot
        /// resubscribe, and clearing _isProcess makes later PlayVideoAsync calls return at once.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _serverConnectManager.Connected -= OnServerConnected;
            _isProcess = false;

            Trace.WriteLine("Dispose Domination Video Manager");
            Close();

        }

        /// <summary>
        /// Copies one audio packet for the decoders. DataBytes is the whole backing array with
        /// Offset marking where the packet starts, while Data wraps only the packet's segment.
        /// </summary>
        private class AudioMessage : IAudioMessage, IChannelMessage
        {
            public AudioMessage(TelreRexAudio audio)
            {
                Timestamp = audio.Timestamp;
                AudioCodecType = ToCodecType(audio.AudioCodecType);
                SampleRate = audio.SampleRate;
                DataBytes = audio.Data.Array;
                Offset = audio.Data.Offset;
                Data = FrameDataFactory.FromBytes(audio.Data);
            }

            public DateTime Timestamp { get; }

            public IFrameData Data { get; private set; }

            /// <summary>
            /// Replaces Data with the bytes from offset to the end of the array.
            /// </summary>
            public void SetDataFromBytes(byte[] bytes, int offset = 0)
            {
                Data = FrameDataFactory.FromBytes(bytes, offset, bytes.Length - offset);
            }

            /// <summary>
            /// Hands the parser the full backing array, plus SetDataFromBytes as the callback
            /// through which it can replace Data.
            /// </summary>
            public int GetAACMessageSize(int s)
            {
                return AacDecode.GetAacMessageSize(s, DataBytes, SetDataFromBytes);
            }

            public int SubChannelID { get; }

            public TelreRex.Play.Decoding.AudioCodecType AudioCodecType { get; }

            public int SampleRate { get; }

            public byte[] DataBytes { get; }

            public int Offset { get; }
        }
    }
}
