using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Enterprise.SDK.API;

/// <summary>
/// Configured analytics servers; the notifications hub pushes their list.
/// </summary>
public class AnalyticsServersApi : BaseApi
{
    internal AnalyticsServersApi(HttpClientInternal httpClientInternal, Uri address)
        : base(httpClientInternal, address, "AnalyticsServers")
    {
    }

    public record ServersListEntry(AnalyticsServerId Id, string Title, bool IsConnected, string? LastError)
        : Core.ServersListEntry<AnalyticsServerId>(Id, Title, IsConnected, LastError);
}
