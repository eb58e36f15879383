/*
 * Snapshots a channel's ONVIF PTZ service address and its continuous pan/tilt and zoom velocity
 * space strings, taken from the channel, from a camera-reported PTZ configuration or from a DTO.
 * ApplyAsync compares each value with the server's current channel, writes only the ones that
 * differ through SetChannelValue, then returns a copy. The nested watcher forwards the channel's
 * change events for these three properties until it is disposed.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Settings.Onvif;

public class OnvifPtzSettingsOnServer : ChannelSettingOnServerBase<OnvifPtzSettingsOnServer>
{
    public string OnvifPtzXAddr { get; set; }

    public string OnvifContPanTiltVelSpace { get; set; }

    public string OnvifContZoomVelSpace { get; set; }

    public OnvifPtzSettingsOnServer(TelreRexChannel camera)
        : base(camera.ChannelID)
    {
        // A channel value of null is stored as an empty string, so a snapshot built here never
        // holds null.
        OnvifPtzXAddr = camera.OnvifPtzXAddr ?? string.Empty;
        OnvifContPanTiltVelSpace = camera.OnvifContPanTiltVelSpace ?? string.Empty;
        OnvifContZoomVelSpace = camera.OnvifContZoomVelSpace ?? string.Empty;
    }

    /// <summary>
    /// Used only by Clone, which fills the properties itself; on its own it leaves all three null.
    /// </summary>
    private OnvifPtzSettingsOnServer(int channelId)
        : base(channelId)
    {
    }

    internal override Task<OnvifPtzSettingsOnServer> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
    {
        // ChannelId indexes server.Channels directly, so an id equal to or past Count throws
        // before any value is written.
        if (ChannelId >= server.Channels.Count)
        {
            throw new ArgumentOutOfRangeException();
        }

        TelreRexChannel channel = server.Channels[ChannelId];

        // Each of the three values is compared to the channel's current one and written only when
        // they differ, so applying an unchanged snapshot writes nothing.
        if (!AreStringSettingsEqual(OnvifPtzXAddr, channel.OnvifPtzXAddr))
        {
            SetChannelValue(server, "video.input.[{0}].onvifPtzxAddr", OnvifPtzXAddr);
        }

        if (!AreStringSettingsEqual(OnvifContPanTiltVelSpace, channel.OnvifContPanTiltVelSpace))
        {
            SetChannelValue(server, "video.input.[{0}].onvifContPanTiltVelSpace", OnvifContPanTiltVelSpace);
        }

        if (!AreStringSettingsEqual(OnvifContZoomVelSpace, channel.OnvifContZoomVelSpace))
        {
            SetChannelValue(server, "video.input.[{0}].onvifContZoomVelSpace", OnvifContZoomVelSpace);
        }

        // The result is a copy of this snapshot, not a value read back from the server.
        return Task.FromResult(Clone());
    }

    public void CopyFrom(OnvifPtzConfigOnCamera camPtzConfig)
    {
        // Only the service address goes through GetAbsoluteUri; the velocity space strings are
        // taken from the camera as they are.
        OnvifPtzXAddr = OnvifCameraConfigurator.GetAbsoluteUri(camPtzConfig.OnvifPtzxAddr);
        OnvifContPanTiltVelSpace = camPtzConfig.OnvifContPanTiltVelSpace;
        OnvifContZoomVelSpace = camPtzConfig.OnvifContZoomVelSpace;
    }

    public OnvifPtzSettingsOnServer Clone()
    {
        return new OnvifPtzSettingsOnServer(ChannelId)
        {
            OnvifPtzXAddr = OnvifPtzXAddr,
            OnvifContPanTiltVelSpace = OnvifContPanTiltVelSpace,
            OnvifContZoomVelSpace = OnvifContZoomVelSpace
        };
    }

    public record DTO(string OnvifPtzXAddr, string OnvifContPanTiltVelSpace, string OnvifContZoomVelSpace);

    public DTO GetDTO()
    {
        return new DTO(OnvifPtzXAddr, OnvifContPanTiltVelSpace, OnvifContZoomVelSpace);
    }

    public void CopyFrom(DTO dto)
    {
        OnvifPtzXAddr = dto.OnvifPtzXAddr;
        OnvifContPanTiltVelSpace = dto.OnvifContPanTiltVelSpace;
        OnvifContZoomVelSpace = dto.OnvifContZoomVelSpace;
    }

    /// <summary>
    /// ChannelId is not part of the comparison; only the three strings are, each through
    /// AreStringSettingsEqual.
    /// </summary>
    public bool Equals(OnvifPtzSettingsOnServer other)
    {
        return AreStringSettingsEqual(OnvifPtzXAddr, other.OnvifPtzXAddr) &&
               AreStringSettingsEqual(OnvifContPanTiltVelSpace, other.OnvifContPanTiltVelSpace) &&
               AreStringSettingsEqual(OnvifContZoomVelSpace, other.OnvifContZoomVelSpace);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((OnvifPtzSettingsOnServer)obj);
    }

    /// <summary>
    /// The caller owns the returned watcher and must dispose it to detach its handler from the
    /// channel.
    /// </summary>
    public static IPropertyWatcher CreateWatcher(TelreRexChannel channel) => new Watcher(channel);

    private class Watcher : PropertyWatcherBase
    {
        private readonly TelreRexChannel _channel;

        public Watcher(TelreRexChannel channel)
        {
            _channel = channel;
            _channel.PropertyChanged += ChannelOnPropertyChanged;
        }

        public override void Dispose()
        {
            _channel.PropertyChanged -= ChannelOnPropertyChanged;
            base.Dispose();
        }

        private void ChannelOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // nameof yields this class's property names, so only channel events carrying those
                // exact names are forwarded and all others are ignored.
                case nameof(OnvifPtzXAddr):
                case nameof(OnvifContPanTiltVelSpace):
                case nameof(OnvifContZoomVelSpace):
                    InvokePropertyChanged(sender, args);
                    break;
            }
        }
    }
}
