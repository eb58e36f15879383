/*
 * Captures the server's name, version, serial number and IP camera count, and writes a changed
 * name and count back through ApplyAsync. The public constructor derives the camera maximum from
 * channel data and the server version, and every set of IPChannelsCount is clamped to that
 * maximum. ApplyAsync works on a clone, truncates the name, and calls SetValue only for values
 * that differ from the server's. The nested Watcher forwards change notifications for the caption
 * and the IP camera count.
 */
using System.ComponentModel;
using TelreRex.Settings;
using TelreRex.Utils;
namespace TelreRex;
/// <summary>
/// Настройки сервера, доступные через GUI, с возможностью применить их одной операцией
/// </summary>
public sealed class CommonSettings : SettingsSnapshot<CommonSettings>
{
    /// <summary>
    /// Имя видеосервера
    /// </summary>
    public string ServerName { get; set; }

    /// <summary>
    /// Версия видеосервера
    /// </summary>
    public Version ServerVersion { get; }

    /// <summary>
    /// Основной ключ-стикер видеосервера
    /// </summary>
    public string SerialNumber { get; }

    /// <summary>
    /// Максимальное возможное количество камер - вычисляется на основе вместимости сервера
    /// </summary>
    public int IPChannelsCountMax { get; }

    /// <summary>
    /// Количество IP-камер
    /// </summary>
    public int IPChannelsCount
    {
        get => _ipChannelsCount;
        // The clamp works from above only: with a maximum of 12, a value of 16 becomes 12, while
        // negative values pass through unchanged.
        set => _ipChannelsCount = Math.Min(IPChannelsCountMax, value);
    }

    private int _ipChannelsCount;

    public CommonSettings(TelreRexServerSettings settings, TelreRexChannels channelsSettings,
        DominationVersion version)
    {
        SerialNumber = settings.Sticker ?? string.Empty;
        ServerVersion = settings.Version;
        ServerName = settings.Caption ?? string.Empty;
        IPChannelsCountMax = DetectIpCamsCount(channelsSettings, version);
        // IPChannelsCountMax must already be set at this point, because the setter clamps against
        // it.
        IPChannelsCount = Math.Min(IPChannelsCountMax, channelsSettings.IPChannelsCount);
    }

    /// <summary>
    /// ServerName is left unset here. Clone fills it and IPChannelsCount through its object
    /// initializer, which runs after this constructor, so the clamp sees the copied maximum.
    /// </summary>
    private CommonSettings(string serialNumber, Version version, int ipChannelsCountMax)
    {
        SerialNumber = serialNumber;
        ServerVersion = version;
        IPChannelsCountMax = ipChannelsCountMax;
    }

    internal override Task<CommonSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
    {
        var settings = server.Settings;
        var channels = server.Channels;
        var current = Clone();

        // Names longer than 98 characters are cut to their first 98 on the clone, and the cut name
        // is what gets compared and returned.
        if (current.ServerName.Length > 98)
            current.ServerName = current.ServerName.Substring(0, 98);

        if (!AreStringSettingsEqual(current.ServerName, settings.Caption))
            SetValue(server, "server.title1251", TelreRexEncoding.ReencodeFrom1251(current.ServerName));

        if (current.IPChannelsCount != channels.IPChannelsCount)
            SetValue(server, "video.ipcams", current.IPChannelsCount);

        return Task.FromResult(current);
    }

    public CommonSettings Clone()
    {
        return new CommonSettings(SerialNumber, ServerVersion, IPChannelsCountMax)
        {
            ServerName = ServerName,
            IPChannelsCount = IPChannelsCount
        };
    }

    private static int DetectIpCamsCount(TelreRexChannels channelsSettings, DominationVersion serverVersion)
    {
        // On versions where IsVideoDeviceObsoleted holds, every video input counts toward the
        // maximum.
        if (TelreRexServerFeatures.IsVideoDeviceObsoleted(serverVersion))
        {
            return channelsSettings.VideoInputsCount;
        }

        // N5000 кэп, когда и IpChannelsCount и Device у всех камер с нулями.
        var analogToIp = TelreRexServerFeatures.AnalogChannelToIPConversion(serverVersion);
        var totalIpCams = analogToIp
            ? channelsSettings.AnalogChannelCount
            : channelsSettings.VideoInputsCount;
        // Only the first min(Count, totalIpCams) channels are examined, and each one whose Device
        // is not 100 is counted as known; the result is the inputs left over. With 16 video
        // inputs, 16 channels examined and 4 of them with a Device other than 100, the maximum is
        // 12.
        var knownIpCameras = Enumerable.Range(0, Math.Min(channelsSettings.Count, totalIpCams))
            .Count(i => channelsSettings[i].Device != 100);
        return channelsSettings.VideoInputsCount - knownIpCameras;
    }

    public bool Equals(CommonSettings other)
    {
        // Only the name and the IP camera count take part; serial number, version and maximum are
        // ignored.
        return AreStringSettingsEqual(ServerName, other.ServerName) && IPChannelsCount == other.IPChannelsCount;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is CommonSettings settings && Equals(settings);
    }

    public static IPropertyWatcher CreateWatcher(TelreRexServer server) => new Watcher(server);

    /// <summary>
    /// Change events are filtered so that only Caption on the server settings and IPChannelsCount
    /// on the channels list are forwarded; Dispose detaches both handlers from the same objects.
    /// </summary>
    private class Watcher : PropertyWatcherBase
    {
        private readonly TelreRexServer _server;

        public Watcher(TelreRexServer server)
        {
            _server = server;

            server.Settings.PropertyChanged += SettingsOnPropertyChanged;
            server.Channels.PropertyChanged += ChannelsOnPropertyChanged;
        }

        private void ChannelsOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(TelreRexChannels.IPChannelsCount))
                InvokePropertyChanged(sender, args);
        }

        private void SettingsOnPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(TelreRexServerSettings.Caption))
                InvokePropertyChanged(sender, args);
        }

        public override void Dispose()
        {
            _server.Settings.PropertyChanged -= SettingsOnPropertyChanged;
            _server.Channels.PropertyChanged -= ChannelsOnPropertyChanged;

            base.Dispose();
        }
    }
}
