// Stand-in for Rssdp's SsdpCommunicationsServer: sends SSDP requests and hands on the unicast answers.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Rssdp.Infrastructure;

public sealed class SsdpCommunicationsServer : IDisposable
{
    internal static readonly IPEndPoint MulticastEndPoint = new(IPAddress.Parse("239.255.255.250"), 1900);

    private readonly UdpClient _socket;
    private readonly CancellationTokenSource _lifetime = new();

    public SsdpCommunicationsServer(SocketFactory socketFactory)
    {
        _socket = socketFactory.CreateUdpSocket();
        _ = ReceiveAsync();
    }

    internal event Action<string>? ResponseReceived;

    internal Task SendMulticastMessageAsync(string message)
    {
        var bytes = Encoding.UTF8.GetBytes(message);
        return _socket.SendAsync(bytes, bytes.Length, MulticastEndPoint);
    }

    private async Task ReceiveAsync()
    {
        try
        {
            while (!_lifetime.IsCancellationRequested)
            {
                var result = await _socket.ReceiveAsync(_lifetime.Token).ConfigureAwait(false);
                ResponseReceived?.Invoke(Encoding.UTF8.GetString(result.Buffer));
            }
        }
        catch (Exception e) when (e is OperationCanceledException or ObjectDisposedException or SocketException)
        {
        }
    }

    public void Dispose()
    {
        _lifetime.Cancel();
        _socket.Dispose();
        _lifetime.Dispose();
    }
}
