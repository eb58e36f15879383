namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// The settings without any credentials: the access-control server's address and each analytics
/// server with its bindings.
/// </summary>
public record ConfigurationDescription(Uri PercoWebServerUri, IReadOnlyList<AnalyticsServerDescription> AnalyticsServers);
