/*
 * Turns one camera from the server's camera list into a channel the client can show. The
 * constructor copies the camera's id, title, status, PTZ and recording flags into read-only
 * properties. It also derives the channel's markers from the server's markers. The server sets
 * LiveSource afterwards, and live viewing opens an RTSP interaction on that address with a
 * clock-based synchronizer. Audio, alarms, substreams, setup, logs and fisheye control are
 * reported as absent. Recording mode, appearance and events use null or stub objects.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using TelreRex.UnifiedVideoApiClient.Types;
using TelreRex.UnifiedVideoServer.Rtsp;

namespace TelreRex.UnifiedVideoServer
{
    public class UnifiedChannel : NotifyObject, IServerChannel
    {
        /// <summary>
        /// Stays null until the server assigns the RTSP address, and CreateRealtimeSubscription
        /// refuses to run while it is null.
        /// </summary>
        private Uri _liveSource;
        private Uri _archiveSource;

        #region Implementation of IServerChannel

        /// <summary>
        /// A stub is created for each channel, so the GPIO member is never null.
        /// </summary>
        public ICameraGpio Gpio { get; } = new CameraGpioStub();

        /// <summary>
        /// Получает ID канала
        /// </summary>
        public int ChannelID { get; }

        /// <summary>
        /// Получает Имя канала
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Получает доступность канала
        /// </summary>
        public bool IsEnabled { get; }

        /// <summary>
        /// Признак отсутствия сигнала потока с камеры
        /// </summary>
        public bool IsNoSignal { get; }

        /// <summary>
        /// Получает маркер канала, привязанный к серверу
        /// </summary>
        public Marker Marker { get; }

        /// <summary>
        /// Определяет наличие PTZ-управления на камере
        /// </summary>
        public bool IsPtz { get; }

        /// <summary>
        /// Определяет возможность включения потокового видео
        /// </summary>
        public bool CanRealtimeVideo { get; }

        public bool HasSubstream
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает признак включения функции обнаружения тревоги
        /// </summary>
        public bool HasAlarm
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает признак включения функции потокового аудио
        /// </summary>
        public bool HasAudio
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Возвращает признак включения ADAM для устройства
        /// </summary>
        public bool IsAdam
        {
            get
            {
                return false;
            }
        }

        public Uri LiveSource
        {
            get
            {
                return _liveSource;
            }
            set
            {
                // The property is settable so the server can fill in the address after the channel
                // exists. It is the address CreateRealtimeSubscription connects to.
                SetProperty(ref _liveSource, value, nameof(LiveSource));
            }
        }

        public Uri ArchiveSource
        {
            get
            {
                return _archiveSource;
            }
            set
            {
                SetProperty(ref _archiveSource, value, nameof(ArchiveSource));
            }
        }

        public bool CanReadArchive { get; }

        /// <summary>
        /// Маркер канала без учёта DisconnectedMarker
        /// </summary>
        public Marker UniqueMarker { get; }

        public Hierarchy Hierarchy { get; }

        public RotationMode RotationMode
        {
            get
            {
                return RotationMode.Rotate0;
            }
        }

        /// <summary>
        /// Возможность управдения функцией fisheye камеры
        /// </summary>
        public bool CanControlCamera
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Получает признак возможности изменения параметров настройки камер
        /// </summary>
        public bool CanSetup
        {
            get
            {
                return false;
            }
        }

        public bool CanRealtimeAudio
        {
            get
            {
                return false;
            }
        }

        public bool CanReadAudioArchive
        {
            get
            {
                return false;
            }
        }

        public bool CanReadLog
        {
            get
            {
                return false;
            }
        }

        public bool IsAudioTransmitter
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Предоставляет доступ к серверу, которому принадлежит канал
        /// </summary>
        public IServer Server { get; }

        #endregion
        #region ctor

        public UnifiedChannel(Camera camera, UnifiedVideoServer server)
        {
            if (camera == null)
                throw new ArgumentNullException(nameof(camera));

            Server = server ?? throw new ArgumentNullException(nameof(server));

            // Every camera in the list yields an enabled channel. Whether video can actually be
            // shown is carried by CanRealtimeVideo instead.
            IsEnabled = true;
            ChannelID = camera.Id;
            // A blank or whitespace title falls back to a one-based name. For example, camera id 0
            // gives channel 1 and id 4 gives channel 5.
            Name = string.IsNullOrWhiteSpace(camera.Title) ? $"Канал {ChannelID + 1}" : camera.Title;
            // Marker hangs off the server's address marker. UniqueMarker hangs off the marker the
            // server builds from its serial number. Both use the camera id as the channel number.
            Marker = Marker.ForCamera(server.Marker, ChannelID);
            UniqueMarker = Marker.ForCamera(server.UniqueMarker, ChannelID);
            // Only a Working camera allows live video, and only SignalLost sets the no-signal
            // flag. Any other status leaves both false.
            CanRealtimeVideo = camera.Status == CameraStatus.Working;
            IsNoSignal = camera.Status == CameraStatus.SignalLost;
            IsPtz = camera.HasPtz;
            // Archive reading is offered only for cameras that the server reports as recording.
            CanReadArchive = camera.IsRecording;
            // Uses the server name as it is at construction time. The server must therefore have
            // its name set before channels are built, which ConnectAsync does.
            Hierarchy = Hierarchy.FromRoot(server.Name);
        }

        #endregion

        #region Implementation of IChannel2

        public IChannelInteraction CreateRealtimeSubscription()
        {
            // LiveSource stays null when the server could not parse this camera's URL, so a
            // subscription for such a channel fails here.
            if (LiveSource == null)
                throw new ArgumentNullException(nameof(LiveSource));

            // Each subscription gets its own synchronizer and time provider, so channels never
            // share timing state.
            var synchronizer =
                new ClockBasedRealtimeSynchronizer(new MonotonicTimeProvider());

            return new RtspChannelInteraction(this, LiveSource, synchronizer);
        }

        public IChannelRecordingModeManager CreateRecordingModeManager(Action<string> log)
        {
            // Shared null objects let callers use recording mode and appearance without null
            // checks. The log callback is not used.
            return NullRecordManager.Instance;
        }

        public IChannelAppearanceManager CreateChannelAppearanceManager(Action<string> log)
        {
            return NullChannelAppearanceManager.Instance;
        }

        /// <summary>
        /// A new stub is returned on every call, so nothing is shared between callers.
        /// </summary>
        public IEventDistributor GetEventDistributor() => new EventDistributorStub();

        /// <summary>
        /// PTZ and recording sessions cannot be started from this channel, whatever IsPtz reports.
        /// </summary>
        public IPtzSession StartPtzSession(Action<string> trace) => throw new NotSupportedException();

        public IRecordingSession StartRecordingSession() => throw new NotSupportedException();

        #endregion
    }
}
