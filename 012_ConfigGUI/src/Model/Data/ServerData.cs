using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Data;

/// <summary>
/// One analytics server: the address and credentials kept in the settings file (the password
/// protected), and what was last read from the server, which is not saved.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public sealed class ServerData : NotifyObject
{
    private string _name = string.Empty;
    private string _host = string.Empty;
    private uint _port;
    private IReadOnlyList<string> _licenseCheckingErrors = [];

    [JsonProperty]
    public string Name { get => _name; set => RaisePropertyChanged(ref _name, value); }

    [JsonProperty]
    public string Host { get => _host; set => RaisePropertyChanged(ref _host, value); }

    [JsonProperty]
    public uint Port { get => _port; set => RaisePropertyChanged(ref _port, value); }

    [JsonProperty]
    public string Login { get; set; } = string.Empty;

    [JsonProperty]
    [JsonConverter(typeof(PasswordProtectJsonConverter))]
    public string Password { get; set; } = string.Empty;

    [JsonProperty]
    public string? ServerID { get; set; }

    [JsonProperty]
    public bool IsArm { get; set; }

    public OsPlatforms OsPlatform { get; set; }

    public ServerInfo ServerInfo { get; set; } = null!;

    public AnalyticsChannel[] AnalyticsChannels { get; set; } = [];

    public StorageSettings? StorageConfiguration { get; set; }

    public LicenseInfo LicenseInfo { get; set; } = null!;

    public AccessSettings? AccessSettings { get; set; }

    public ParsecSettings? ParsecConfiguration { get; set; }

    public KafkaConfiguration? KafkaConfiguration { get; set; }

    public IReadOnlyList<MigrationData>? ServiceMigrations { get; set; }

    public LicenseServerConfiguration? LicenseServerConfiguration { get; set; }

    /// <summary>
    /// The errors of the server's last licence check (LicenseCheckingWatcher), which the licence
    /// report shows.
    /// </summary>
    public IReadOnlyList<string> LicenseCheckingErrors
    {
        get => _licenseCheckingErrors;
        set => RaisePropertyChanged(ref _licenseCheckingErrors, value);
    }

    /// <summary>
    /// The detectors that the channel editor offers to add to a channel: those of the server's
    /// licence that its platform runs (the extended list, where the server gives one), only those
    /// of an external camera for a channel that reads one, and none that the channel already has.
    /// </summary>
    public IReadOnlyList<AnalyticsDetectorType> GetSettableDetectorsForChannel(ViewModel.EditChannelModules.ChannelInfo channelInfo)
    {
        IEnumerable<AnalyticsDetectorType> detectors = LicenseInfo.ExtendedAvailableDetectors is { Count: > 0 } extended
            ? extended.Where(d => d.Value.NotSupportingReason == null).Select(d => d.Key)
            : LicenseInfo.AvailableDetectors.Keys;
        if (channelInfo.Detectors != null)
            detectors = detectors.Intersect(channelInfo.Detectors);
        var configured = channelInfo.AnalyticsChannel.Analytics.Detectors;
        return detectors.Where(d => !configured.ContainsKey(d)).ToList();
    }

    /// <summary>
    /// The options that a channel's detectors may switch on: those that the server's licence holds.
    /// </summary>
    public IReadOnlyList<AnalyticsDetectorOption> GetAvailableDetectorOptions(ViewModel.EditChannelModules.ChannelInfo channelInfo)
        => LicenseInfo.AvailableOptions.Where(o => o.Value > 0).Select(o => o.Key).ToList();
}
