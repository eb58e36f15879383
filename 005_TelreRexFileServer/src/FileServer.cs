using TelreRex.Client.SDK;
using TelreRex.FileServer.Properties;

namespace TelreRex.FileServer;

/// <summary>
/// СД "Файловый сервер"
/// </summary>
public sealed class FileServer : ServerBase
{
	/// <summary>
	/// Создать экземпляр "Файлового сервера"
	/// </summary>
	/// <param name="marker">Маркер сервера</param>
	/// <exception cref="ArgumentNullException">Параметр <paramref name="marker"/> равен null</exception>
	public FileServer(Marker marker)
	{
		Marker = marker ?? throw new ArgumentNullException(nameof(marker));
		// The unique marker is the same marker, so servers created for one file path compare equal
		// by marker.
		UniqueMarker = Marker;
	}

	/// <summary>
	/// Подключиться к серверу "Файплового сервера"
	/// </summary>
	/// <param name="info">Данные о подключении к серверу</param>
	/// <param name="cancellationToken">
	/// Сигнал, сообщающий об отказе от установки подключения
	/// </param>
	/// <returns>Задача, представляющая состояние инициализации объекта после асинхронного завершения</returns>
	public override Task<IConnectionReport> ConnectAsync(ServerConnectionInfo info, CancellationToken cancellationToken)
	{
		ServerState = ServerState.Connecting;
		var host = Marker.Host;
		var connectionReportFactory = info.ConnectionReportFactory;
		// An unusable file is reported as invalid credentials, and the server is disconnected.
		if (!CheckHasFile(host))
		{
			ServerState = ServerState.Disconnected;
			return Task.FromResult(connectionReportFactory.CreateInvalidCredential());
		}

		// Channels are built only after the file check passes, so a connected server always has
		// exactly one channel.
		Channels = ConstructChannels();
		ServerState = ServerState.Connected;
		return Task.FromResult(connectionReportFactory.CreateSuccess());
	}

	/// <summary>
	/// Accepts only a non-blank path to an existing, non-empty file whose extension is in
	/// SupportedExtensions.
	/// </summary>
	private static bool CheckHasFile(string filePath)
	{
		if (string.IsNullOrWhiteSpace(filePath))
		{
			return false;
		}
		if (!File.Exists(filePath))
		{
			return false;
		}

		var extension = Path.GetExtension(filePath);
		// The match is case-sensitive, so a file ending in ".MKV" is rejected.
		if (!SupportedExtensions.Contains(extension))
		{
			return false;
		}

		var info = new FileInfo(filePath);
		if (info.Length == 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Отключиться от сервера "Файлового сервера"
	/// </summary>
	public override void Disconnect()
	{
		ClearChannels();
		ServerState = ServerState.Disconnected;
	}

	/// <summary>
	/// Проверить, есть ли в коллекции <paramref name="otherServers"/> сервер, который является дубликатом для
	/// текущего сервера
	/// </summary>
	/// <param name="otherServers">Коллекция серверов</param>
	/// <returns>True если в коллекции <paramref name="otherServers"/> есть дубликат для текущего сервера</returns>
	public override bool CheckForDuplicates(IReadOnlyList<IServer> otherServers)
	{
		// Two file servers are duplicates when both host and port match; servers of other types
		// are never counted.
		var duplicates = otherServers.OfType<FileServer>().Where(server => server.Port == Port)
				.Where(server => server.Host == Host).ToArray();
		return duplicates.Length != 0;
	}

	private IReadOnlyList<IServerChannel> ConstructChannels()
	{
		var host = Marker.Host;
		// The channel is named by the file path, which later becomes the file the interaction
		// opens.
		var channel = new FileServerChannel(host, this);
		return new IServerChannel[]
		{
			channel,
		};
	}

	/// <summary>
	/// Kept in step with the ".mkv" filter in ServerDiscovery, otherwise discovered files could
	/// fail to connect.
	/// </summary>
	private static readonly IReadOnlyList<string> SupportedExtensions = new[] { ".mkv" };
}
