using Microsoft.AspNetCore.Http.Connections.Client;

namespace TelreRex.EntityCatalog.SDK.SignalR;

/// <summary>
/// Options for the EntityCatalog SignalR notification client.
/// </summary>
public sealed class SignalRNotificationsClientOptions
{
    /// <summary>
    /// Gets or sets the absolute SDK base URI without the SignalR hub path.
    /// </summary>
    public Uri? BaseAddress { get; set; }

    /// <summary>
    /// Gets or sets the EntityCatalog API version segment.
    /// </summary>
    public string ApiVersion { get; set; } = "v1";

    /// <summary>
    /// Gets or sets an optional provider for SignalR bearer tokens.
    /// </summary>
    public Func<Task<string?>>? AccessTokenProvider { get; set; }

    /// <summary>
    /// Gets or sets whether the default SignalR reconnect policy is enabled.
    /// </summary>
    public bool AutomaticReconnect { get; set; } = true;

    /// <summary>
    /// Gets or sets the application-level SignalR timeout.
    /// </summary>
    public TimeSpan? ServerTimeout { get; set; }

    /// <summary>
    /// Gets or sets the keep-alive interval.
    /// </summary>
    public TimeSpan? KeepAliveInterval { get; set; }

    /// <summary>
    /// Gets or sets optional additional HTTP connection configuration.
    /// </summary>
    public Action<HttpConnectionOptions>? ConfigureHttpConnection { get; set; }

    /// <summary>
    /// Validates SDK-specific client options before connection creation.
    /// </summary>
    public void Validate()
    {
        // A relative URI is rejected because BuildHubUri needs a scheme and host to copy.
        if (BaseAddress is not { IsAbsoluteUri: true })
        {
            throw new ArgumentException("Base address must be configured as an absolute URI.", nameof(BaseAddress));
        }

        if (string.IsNullOrWhiteSpace(ApiVersion))
        {
            throw new ArgumentException("API version must contain visible characters.", nameof(ApiVersion));
        }

        // Zero and negative values are rejected; null means the library default is kept.
        if (ServerTimeout is { } serverTimeout && serverTimeout <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(ServerTimeout), serverTimeout, "Server timeout must be positive.");
        }

        if (KeepAliveInterval is { } keepAliveInterval && keepAliveInterval <= TimeSpan.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(KeepAliveInterval), keepAliveInterval, "Keep-alive interval must be positive.");
        }
    }

    internal Uri BuildHubUri()
    {
        // BuildHubUri validates again, so the null-forgiving access of BaseAddress is guarded even
        // when called directly.
        Validate();

        Uri baseAddress = BaseAddress!;
        string basePath = baseAddress.AbsolutePath.TrimEnd('/');
        // Whitespace and slashes are stripped, so " /v2/ " yields the segment "v2" and no doubled
        // slashes.
        string version = ApiVersion.Trim().Trim('/');
        string hubPath = $"{basePath}/api/{version}/notifications/hub";
        // Any query or fragment on the base address is cleared and not carried over to the hub
        // URI.
        return new UriBuilder(baseAddress)
        {
            Path = hubPath,
            Query = string.Empty,
            Fragment = string.Empty,
        }.Uri;
    }
}
