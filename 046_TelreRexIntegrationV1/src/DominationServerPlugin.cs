using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1;

/// <summary>
/// The client's plug-in for video servers: addresses "telrerex://host:port", identities
/// "nvid://INN".
/// </summary>
public class DominationServerPlugin : IServerPlugin
{
	public const string SchemeName = "telrerex";
	public const string UniqueSchemeName = "nvid";

	public string Scheme => SchemeName;

	public string UniqueScheme => UniqueSchemeName;

	public IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider) => new ServerDiscovery(serviceProvider);

	public IServerFactory CreateFactory(IServiceProvider serviceProvider) => new ServerFactory(serviceProvider);
}
