namespace TelreRex.Analytics.Host;

/// <summary>
/// The "Analytics" section of appsettings.json: where the channel configuration is kept.
/// </summary>
public sealed class AnalyticsHostOptions
{
    public string ConfigurationFile { get; set; } = "channels.json";
}
