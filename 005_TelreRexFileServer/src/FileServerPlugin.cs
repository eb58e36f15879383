/*
 * Registers the file scheme, and supplies a discovery that scans one fixed folder and a factory
 * that builds file servers.
 */
using TelreRex.Client.SDK;

namespace TelreRex.FileServer;

public class FileServerPlugin : IServerPlugin
{
	/// <summary>
	/// Both scheme names share the same value.
	/// </summary>
	public const string SchemeName = UniqueSchemeName;
	public const string UniqueSchemeName = "file";
	public string Scheme => UniqueSchemeName;
	public string UniqueScheme => UniqueSchemeName;
	public IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider)
	{
		return new ServerDiscovery(@"C:\1\");
	}
	public IServerFactory CreateFactory(IServiceProvider serviceProvider)
	{
		return new ServerFactory();
	}
}
