/*
 * Fetches the service's build details through the shared HTTP client, using a URI built from the
 * status segment and versionInfo, and expects a VersionInfo record of version, build time, branch
 * and hash.
 */
namespace TelreRex.Enterprise.SDK.API;

public class VersionInfoApi : Core.BaseApi
{
    internal VersionInfoApi(Core.HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "status")
    {
    }

    public Task<Core.WebRequiredResult<VersionInfo>> GetVersionInfo(CancellationToken cancellationToken)
    {
        var uri = GetUri("versionInfo");
        return _httpClientInternal.GetRequiredAsync<VersionInfo>(uri, cancellationToken);
    }
    public record VersionInfo(string Version, string BuildTime, string Branch, string Hash);
}
