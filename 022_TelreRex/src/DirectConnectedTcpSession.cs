using System.Net;
using System.Net.Sockets;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.Messaging;
using TelreRex.Networking;

namespace TelreRex;

/// <summary>
/// A TCP session with a video server. It opens with the session key (4 raw bytes); from then on
/// the body of every packet, both ways, is XORed with the cipher byte that the key selects. HELLO
/// asks the server for its protocol version, then LoginAsync logs in.
/// </summary>
internal class DirectConnectedTcpSession : TransportBase
{
	private readonly object _sendLock = new();
	private readonly IFramer _framer = new TelreRexFramer();
	private readonly IPacketProcessor _processor = new CompositePacketProcessor();
	private readonly CancellationTokenSource _lifetime = new();
	private TcpClient _client;
	private NetworkStream _stream;
	private byte _cipherKey;
	private volatile bool _disposed;

	public DirectConnectedTcpSession(string host, ushort port, NetworkCredential credential)
	{
		Host = host ?? throw new ArgumentNullException(nameof(host));
		Port = port;
		Credential = credential;
	}

	protected string Host { get; }

	protected ushort Port { get; }

	protected NetworkCredential Credential { get; }

	public override async Task ConnectAsync(CancellationToken cancellationToken)
	{
		_client = new TcpClient { NoDelay = true };
		await _client.ConnectAsync(Host, Port, cancellationToken).ConfigureAwait(false);
		_stream = _client.GetStream();

		var sessionKey = (uint)Random.Shared.Next();
		lock (_sendLock)
			_stream.Write(new SessionKeyCommand(sessionKey).Serialize(0));
		_cipherKey = PacketConsts.GetCypherKey(sessionKey);

		IsConnected = true;
		_ = Task.Run(ReadLoopAsync);

		var hello = await RequestAsync(new HelloCommand(), m => m is ValueReply { Key: "protocol" }, cancellationToken).ConfigureAwait(false);
		ProtocolVersion = int.TryParse(((ValueReply)hello).Value, out var version) ? version : 0;
	}

	public override Task<AccessLevel> LoginAsync(CancellationToken cancellationToken) => LoginAsync(Credential, cancellationToken);

	public override void SendRequest(ISerializableCommand request)
	{
		var stream = _stream;
		if (stream == null || !IsConnected)
			throw new ServerDisconnectedException();

		var bytes = request.Serialize(ProtocolVersion);
		Cipher(bytes, PacketConsts.HeaderSize);
		lock (_sendLock)
			stream.Write(bytes);
	}

	private async Task ReadLoopAsync()
	{
		Exception error = null;
		var stream = _stream;
		try
		{
			while (await _framer.ProcessAsync((buffer, offset, count, token) => stream.ReadAsync(buffer, offset, count, token), OnPacket, _lifetime.Token).ConfigureAwait(false) > 0)
			{
			}
		}
		catch (Exception ex)
		{
			error = ex;
		}

		IsConnected = false;
		if (_disposed)
			return;
		if (error != null)
			RaiseError(error);
		RaiseDisconnected();
	}

	private void OnPacket(byte[] header, byte[] body)
	{
		Cipher(body, 0);
		TelreRexMessage message;
		try
		{
			message = _processor.Process((PacketType)BitConverter.ToInt32(header, 8), body);
		}
		catch (Exception)
		{
			// A body that its parser cannot read is dropped; the session goes on.
			return;
		}

		if (message != null)
			RaiseNewMessage(message);
	}

	private void Cipher(byte[] data, int offset)
	{
		for (var i = offset; i < data.Length; i++)
			data[i] ^= _cipherKey;
	}

	public override void Dispose()
	{
		_disposed = true;
		IsConnected = false;
		_lifetime.Cancel();
		_client?.Dispose();
	}
}
