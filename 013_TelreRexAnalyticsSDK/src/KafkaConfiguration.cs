namespace TelreRex.Analytics.SDK;

/// <summary>
/// Where the server publishes its events. IsEnabled is null for servers that have no switch and
/// take a raw broker list in Url.
/// </summary>
public record KafkaConfiguration(bool? IsEnabled, string Url, string Topic);
