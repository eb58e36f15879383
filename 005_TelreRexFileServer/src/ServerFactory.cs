/*
 * Builds a FileServer straight from the marker, without using the reporter or the token. The
 * marker's host must be the video file path, because FileServer checks that file when it connects.
 */
using TelreRex.Client.SDK;

namespace TelreRex.FileServer;

public class ServerFactory : IServerFactory
{
	public string AddServerDescription => Properties.Resources.FileServerDescription;
	public string Scheme { get; } = FileServerPlugin.SchemeName;
	public string UniqueScheme { get; } = FileServerPlugin.UniqueSchemeName;
	public string DefaultHost { get; } = "192.168.0.100";
	public ushort DefaultPort { get; } = 5000;
	public int SortOrder { get; } = 42;

	public Task<IServer?> TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
	{
		IServer? newServer = new FileServer(marker);
		// The result is never null, whatever the marker holds. A bad file path only shows up
		// later, as invalid credentials when the server connects.
		return Task.FromResult(newServer)!;
	}
}
