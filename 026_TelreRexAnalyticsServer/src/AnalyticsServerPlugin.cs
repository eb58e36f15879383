using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// The analytics servers' plug-in: their factory and discovery, for markers by address ("nva") and
/// by server id ("nvaid").
/// </summary>
public class AnalyticsServerPlugin : IServerPlugin
{
    public const string SchemeName = "nva";
    public const string UniqueSchemeName = "nvaid";

    public string Scheme => SchemeName;

    public string UniqueScheme => UniqueSchemeName;

    public IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider)
    {
        return new ServerDiscovery(serviceProvider);
    }

    public IServerFactory CreateFactory(IServiceProvider serviceProvider)
    {
        return new ServerFactory(serviceProvider);
    }
}
