/*
 * Turns one channel reported by an analytics server into a client-side camera channel. The
 * constructor copies the index, name and enabled flag from a ChannelInfo, builds camera markers
 * under the owning server's markers, and resolves the detector modules, their settings and the
 * external video source. Apart from CanRealtimeVideo, the capability flags keep their defaults.
 * Recording, PTZ, recording-mode and appearance calls either throw NotSupportedException or return
 * stub instances. CreateRealtimeSubscription reads the host, port and credentials from the owning
 * AnalyticsServer each time it is called.
 */
using System;
using System.Collections.Generic;
using TelreRex.Analytics.SDK;
using TelreRex.Client.SDK;
using TelreRex.Play;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

namespace TelreRex.AnalyticsServer
{
    [System.Diagnostics.DebuggerDisplay("{ChannelID}. {Name} - {ExternalSource}")]
    public sealed class AnalyticsChannel : NotifyObject, IServerChannel, IAnalyzer, IDisposable
    {
        public int ChannelID { get; }
        public IServer Server { get; }
        public Marker Marker { get; }
        public Marker UniqueMarker { get; }
        public string Name { get; }
        public Hierarchy Hierarchy { get; }
        public Marker ExternalSource { get; }

        /// <summary>
        /// Модули аналитики, применяемые к каналу
        /// </summary>
        public IReadOnlyList<AnalyticsModule> Modules { get; }

        /// <summary>
        /// Настройки модулей аналитики
        /// </summary>
        public IReadOnlyList<AnalyticsDetectorSettings> Settings { get; }

        private bool _isEnabled;
        /// <summary>
        /// Written through the base class's SetProperty, and the setter is internal, so code
        /// outside this assembly can only read the flag.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            internal set => SetProperty(ref _isEnabled, value);
        }
        
        /// <summary>
        /// These get-only properties are never assigned in the constructor, so IsNoSignal,
        /// HasSubstream, HasAlarm, HasAudio and IsAdam always read false.
        /// </summary>
        public bool IsNoSignal { get; }

        public bool HasSubstream { get; }

        public bool HasAlarm { get; }

        public bool HasAudio { get; }

        public bool IsAdam { get; }

        /// <summary>
        /// RotationMode and every capability flag here except CanRealtimeVideo keep their default
        /// values, as do IsPtz, IsAudioTransmitter and CanReadLog below.
        /// </summary>
        public RotationMode RotationMode { get; }
        public bool CanRealtimeVideo { get; }
        public bool CanControlCamera { get; }
        public bool CanReadArchive { get; }
        public bool CanSetup { get; }
        public bool CanRealtimeAudio { get; }
        public bool CanReadAudioArchive { get; }

        /// <summary>
        /// Активен ли PTZ на этой камере в конфигурации сервера.
        /// </summary>
        public bool IsPtz { get; }
        public bool IsAudioTransmitter { get; }
        public bool CanReadLog { get; }

        /// <summary>
        /// GPIO заглушка: аналитика пока не предоставляет релей-каналы.
        /// </summary>
        public ICameraGpio Gpio { get; } = new CameraGpioStub();

        /// <summary>
        /// Both arguments must be non-null. The server must be the concrete AnalyticsServer because
        /// its Marker, UniqueMarker and Name feed the channel's markers, external source and
        /// hierarchy.
        /// </summary>
        public AnalyticsChannel(ChannelInfo channel, AnalyticsServer server)
        {
            if (channel == null)
                throw new ArgumentNullException(nameof(channel));

            this.Server = server ?? throw new ArgumentNullException(nameof(server));
            
            ChannelID = channel.Index;
            Marker = Marker.ForCamera(server.Marker, ChannelID);
            // Uses the server's UniqueMarker as it stands when the channel is built;
            // AnalyticsServer.ConnectAsync runs ConstructServer first, so this is already the one
            // keyed by the server's reported ID.
            UniqueMarker = Marker.ForCamera(server.UniqueMarker, ChannelID);

            Name = channel.Name;
            IsEnabled = channel.IsEnabled;

            ChannelID = channel.Index;
            Marker = Marker.ForCamera(server.Marker, channel.Index);

           

            Modules = AnalyticsTypesBuilder.GetDetectorTypes(channel.Detectors);
            Settings = AnalyticsTypesBuilder.GetDetectorTypes(channel.DetectorsSettings);

            // Resolved against the server's plain Marker; Matches repeats the same call, so a
            // change in the resolved source makes the channel stop matching.
            ExternalSource = AnalyticsTypesBuilder.GetExternalSource(channel, server.Marker);

            // Если внешний источник совпадает с локальным маркером (ExternalSource == Marker),
            // значит канал является встроенным источником видео, который 
            // можно просмотреть в реальном времени.
            // Иначе канал является аналитическим источником, который может просматриваться только по архиву.
            CanRealtimeVideo = IsEmbeddedVideoSource();
            Hierarchy = Hierarchy.FromRoot(server.Name);
        }
        
        public IRecordingSession StartRecordingSession()
        {
            throw new NotSupportedException();
        }

        public IEventDistributor GetEventDistributor()
        {
            return new EventDistributorStub();
        }

        /// <summary>
        /// Создает подписку на события в реальном времени из аналитического сервиса.
        /// Канал создает все зависимости самостоятельно, используя данные аналитического сервера.
        /// </summary>
        /// <returns>Интерфейс для мониторинга и управления опциональными подсистемами канала</returns>
        public IChannelInteraction CreateRealtimeSubscription()
        {
            // Each call builds a new synchronizer, WebSocket URI and user, so every subscription
            // gets its own instances. If ServerUser is null, the user gets a null name and
            // password.
            var clockSynchronizer = new ClockBasedRealtimeSynchronizer(new MonotonicTimeProvider());
            var uri = new Uri($"ws://{Server.Host}:{Server.Port}");
            var server = (AnalyticsServer)Server;
            var user = new ServerUser(server.ServerUser?.UserName, server.ServerUser?.UserPassword);
            return new AnalyticsChannelSubscription(clockSynchronizer, this, uri, user);
        }

        public IPtzSession StartPtzSession(Action<string> trace)
        {
            throw new NotSupportedException();
        }

        IChannelRecordingModeManager IServerChannel.CreateRecordingModeManager(Action<string> log)
        {
            return NullRecordManager.Instance;
        }

        public IChannelAppearanceManager CreateChannelAppearanceManager(Action<string> log)
        {
            return NullChannelAppearanceManager.Instance;
        }

        /// <summary>
        /// Compares only the index, name, enabled flag and resolved external source, so a change
        /// limited to detectors or their settings still matches.
        /// </summary>
        internal bool Matches(ChannelInfo info)
        {
            return ChannelID == info.Index
                   && Name == info.Name
                   && IsEnabled == info.IsEnabled
                   && ExternalSource == AnalyticsTypesBuilder.GetExternalSource(info, ((AnalyticsServer)Server).Marker);
        }

        /// <summary>
        /// True only when the external source resolves to this channel's own Marker.
        /// </summary>
        private bool IsEmbeddedVideoSource()
        {
            return ExternalSource == Marker;
        }

        public void Dispose()
        {
        }
    }
}
