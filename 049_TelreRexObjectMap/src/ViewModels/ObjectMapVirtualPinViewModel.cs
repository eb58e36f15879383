/*
 * Supplies a map pin view model whose camera pin model is a placeholder built only from the pin's
 * marker, so the pin can show connection progress before it has real video. The marker is parsed
 * into channel number, direction and pin index. If the channels provider already knows a channel
 * for the marker, that channel is reused; otherwise a placeholder server and channel are created
 * and linked to each other. The resulting in-pin or out-pin takes that channel as its owner.
 * Placeholder members report fixed defaults, disable capabilities or drop event subscriptions
 * rather than talking to a server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Catel.MVVM;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.ObjectMap.ViewModels;

public class ObjectMapVirtualPinViewModel : ObjectMapPinViewModel
{
    /// <summary>
    /// Used only when the pin model is created, to look up an existing channel for the pin's
    /// marker.
    /// </summary>
    private readonly IChannelsProvider _channelsProvider;

    public ObjectMapVirtualPinViewModel(
        IObjectMapElement pin,
        IChannelsPinsProvider pinsProvider,
        IChannelsProvider channelsProvider,
        IViewModelFactory viewModelFactory)
        : base(pinsProvider, viewModelFactory, pin)
    {
        _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
    }

    /// <summary>
    /// The marker comes from the wrapped map element, so it must parse as a camera pin marker or
    /// creation throws.
    /// </summary>
    protected override ICameraPin CreatePinModel()
    {
        return VirtualCameraPin.CreateFor(Pin.Marker, _channelsProvider);
    }

    /// <summary>
    /// Заглушка для пина, отображающая процесс подключения, если сам пин пока не видео
    /// </summary>
    private abstract class VirtualCameraPin : NotifyObject, ICameraPin
    {
        public Marker Marker { get; }
        public int Index { get; }
        public string Name { get; }
        /// <summary>
        /// Null stands for an unknown state, neither on nor off, because nothing has been read from
        /// a device.
        /// </summary>
        public bool? State { get; } = null;
        public IServerChannel ChannelOwner { get; }

        /// <summary>
        /// A new stub is returned on every call, so two calls never give the same instance.
        /// </summary>
        public IEventDistributor GetEventDistributor()
        {
            return new EventDistributorStub();
        }

        protected VirtualCameraPin(Marker marker, int index, IServerChannel channelOwner)
        {
            Marker = marker ?? throw new ArgumentNullException(nameof(marker));
            Index = index;
            ChannelOwner = channelOwner;
        }

        /// <summary>
        /// Works in three steps: parse the pin marker, resolve the owning channel, then pick the in
        /// or out pin type from the parsed direction.
        /// </summary>
        public static ICameraPin CreateFor(
            Marker pinMarker,
            IChannelsProvider channelsProvider)
        {
            // A marker that does not parse as a camera pin marker is rejected with an
            // ArgumentException whose message is just the parameter name.
            if (!pinMarker.TryParseCameraPinMarker(out var channelNumber, out var isIn, out var pinIndex))
                throw new ArgumentException(nameof(pinMarker));
            var channelMarker = pinMarker.CropToCameraMarker();
            // A channel the provider already knows is kept as the owner, and placeholders are
            // built only when the lookup returns null.
            var channel = channelsProvider.FindAnyChannel(channelMarker);
            if (channel == null)
            {
                // The server name is the localized server label followed by host and port in
                // parentheses, e.g. host h and port 80 give "<label> (h:80)".
                var server = new VirtualServer(pinMarker.CropToServerMarker(), $"{Global.Language.Server} ({pinMarker.Host}:{pinMarker.Port})");
                // The channel name is the localized channel label plus the parsed number, so
                // channel 3 becomes "<label> 3".
                channel = new VirtualChannel(channelMarker, $"{Global.Language.Channel} {channelNumber}", channelNumber, server);
                // After this call the server's Channels list holds the channel, and the channel's
                // Server property already points back at the server.
                server.AddChannel(channel);
            }
            if (isIn)
                return new VirtualCameraInPin(pinMarker, pinIndex, channel);
            return new VirtualCameraOutPin(pinMarker, pinIndex, channel);
        }
    }

    private sealed class VirtualServer : IServer
    {
        /// <summary>
        /// Empty accessors drop every subscription, so handlers are never called and unsubscribing
        /// has no effect.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add {}
            remove {}
        }

        public event EventHandler? Disconnected
        {
            add {}
            remove {}
        }

        public Marker Marker { get; }
        public Marker UniqueMarker { get; }
        public string Uuid { get; }

        /// <summary>
        /// A read-only view of the same list that AddChannel appends to.
        /// </summary>
        public IReadOnlyList<IServerChannel> Channels => _channels;

        private readonly List<IServerChannel> _channels = new List<IServerChannel>();
        public ServerState ServerState { get; }
        public IDiagnostic? Diagnostic { get; }
        public string Name { get; }
        public string Host { get; }
        public uint Port { get; }
        public DateTime Time { get; }
        public Version Version { get; }
        public int DisksAmount { get; }
        public IServerArchive? Archive { get; }
        public IServerAutomation? Automation { get; }
        public IServerAnalytics? Analytics { get; }
        public IUserActionsLogger UserActionsLogger { get; } = new UserActionsLoggerStub();
        
        public VirtualServer(Marker marker, string name)
        {
            // Both markers are the server-cropped marker, so the placeholder has no separate
            // unique identity.
            UniqueMarker = Marker = marker;
            Host = marker.Host;
            // A port missing from the marker becomes 0.
            Port = (uint)marker.Port.GetValueOrDefault();
            // Version 0.0 and the starting-up state are fixed, and no member of this class changes
            // them.
            Version = new Version(0,0);
            Name = name;
            ServerState = ServerState.StartingUp;
        }

        public void Dispose()
        {}

        /// <summary>
        /// Appends without checking for duplicates.
        /// </summary>
        public void AddChannel(IServerChannel channel)
        {
            _channels.Add(channel);
        }

        public Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public void Disconnect()
        {}

        public bool CheckForDuplicates(IReadOnlyList<IServer> otherServers)
        {
            throw new NotImplementedException();
        }
    }

    private class VirtualCameraInPin : VirtualCameraPin, ICameraInPin
    {
        public VirtualCameraInPin(Marker marker, int index, IServerChannel channelOwner)
            : base(marker, index, channelOwner)
        {}
    }

    private class VirtualCameraOutPin : VirtualCameraPin, ICameraOutPin
    {
        public VirtualCameraOutPin(Marker marker, int index, IServerChannel channelOwner)
            : base(marker, index, channelOwner)
        {}
        
        /// <summary>
        /// Out-pin placeholders never grant control.
        /// </summary>
        public bool HasControlPermission => false;

        public Task SetStateAsync(bool newState, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }

    private class VirtualChannel : IServerChannel
    {
        /// <summary>
        /// Subscriptions are discarded here, as on the placeholder server.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged
        {
            add {}
            remove {}
        }

        public Marker Marker { get; }
        public Marker UniqueMarker { get; }
        
        public string Name { get; }
        public Hierarchy Hierarchy { get; }
        public IServer Server { get; }

        public int ChannelID { get; }
        public bool IsEnabled { get; }
        public bool IsNoSignal { get; }
        public bool HasSubstream { get; }
        public bool HasAlarm { get; }
        public bool HasAudio { get; }
        public bool IsAdam { get; }
        public RotationMode RotationMode { get; }

        /// <summary>
        /// Every capability flag is false, so the placeholder channel offers no video, audio,
        /// archive, camera control, setup or log reading.
        /// </summary>
        public bool CanRealtimeVideo { get; } = false;
        public bool CanControlCamera { get; } = false;
        public bool CanReadArchive { get; } = false;
        public bool CanSetup { get; } = false;
        public bool CanRealtimeAudio { get; } = false;
        public bool CanReadAudioArchive { get; } = false;
        public bool CanReadLog { get; } = false;

        public VirtualChannel(Marker marker, string name, int channelID, IServer server)
        {
            // Both markers are the camera-cropped marker the channel was looked up with in
            // CreateFor.
            UniqueMarker = Marker = marker;
            Name = name;
            ChannelID = channelID;
            Server = server;
        }

        public IChannelInteraction CreateRealtimeSubscription()
        {
            throw new NotImplementedException();
        }

        public IEventDistributor GetEventDistributor()
        {
            throw new NotImplementedException();
        }

        public bool IsPtz { get; }

        public IPtzSession StartPtzSession(Action<string>? trace)
        {
            throw new NotImplementedException();
        }

        public bool IsAudioTransmitter { get; }

        public IRecordingSession StartRecordingSession()
        {
            throw new NotImplementedException();
        }

        public ICameraGpio? Gpio { get; }

        public IChannelRecordingModeManager CreateRecordingModeManager(Action<string>? log)
        {
            throw new NotImplementedException();
        }

        public IChannelAppearanceManager CreateChannelAppearanceManager(Action<string>? log)
        {
            throw new NotImplementedException();
        }
    }
}
