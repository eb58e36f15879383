/*
 * Scans one folder synchronously and raises ServerDiscovered once for each file ending in .mkv.
 * Each file's full path serves as the server's marker host.
 */
using TelreRex.Client.SDK;

namespace TelreRex.FileServer;

public class ServerDiscovery : IServerDiscovery
{
	public event EventHandler<DiscoveredServer>? ServerDiscovered;

	public string DirectoryPath { get; }

	public ServerDiscovery(string directoryPath)
	{
		DirectoryPath = directoryPath ?? throw new ArgumentNullException(nameof(directoryPath));
	}

	public Task DiscoverAsync(TimeSpan discoveryTime, CancellationToken cancellationToken)
	{
		// A missing folder holds no files: nothing is found, and the other plug-ins' discoveries go on.
		foreach (var filePath in Directory.Exists(DirectoryPath) ? Directory.EnumerateFiles(DirectoryPath) : [])
		{
			if (cancellationToken.IsCancellationRequested)
			{
				break;
			}

			// The comparison is exact and case-sensitive, so a file ending in ".MKV" is skipped.
			if (Path.GetExtension(filePath) != ".mkv")
			{
				continue;
			}

			OnNewServer(filePath);
		}

		return Task.CompletedTask;
	}

	private void OnNewServer(string filePath)
	{
		ServerDiscovered?.Invoke(this, new()
		{
			Marker = Marker.ForServer(FileServerPlugin.SchemeName, filePath, 0),
			UniqueMarker = Marker.ForServer(FileServerPlugin.SchemeName, filePath, 0),
			Uuid = BitConverter.ToInt32(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(filePath))).ToString("X"),
			Name = "File server " + filePath,
		});
	}
}
