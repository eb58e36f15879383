namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// A new address of the access-control server together with the credentials kept for it.
/// </summary>
public record PercoWebServerDetails(Uri Uri, Credentials Credentials);
