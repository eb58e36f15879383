using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// General state of the server, under the "status" route that <see cref="VersionInfoApi"/> shares.
/// </summary>
public class StatusApi : BaseApi
{
    internal StatusApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "status")
    {
    }

    public Task<WebRequiredResult<IReadOnlyList<Features>>> GetFeatures(CancellationToken cancellationToken)
    {
        var uri = GetUri("features");
        return _httpClientInternal.GetRequiredAsync<IReadOnlyList<Features>>(uri, cancellationToken);
    }

    /// <summary>
    /// The server's current time, from which the client works out its offset.
    /// </summary>
    public Task<WebRequiredResult<DateTime>> GetTime(CancellationToken cancellationToken)
    {
        var uri = GetUri("time");
        return _httpClientInternal.GetRequiredAsync<DateTime>(uri, cancellationToken);
    }

    /// <summary>
    /// The state of the server's licence, pushed on change.
    /// </summary>
    public record LicenseInfo(bool IsValid);
}
