// Stand-in for the analytics server's SSDP announcement: answers M-SEARCH requests that reach the
// SSDP multicast group on 127.0.0.1 only, with one answer for each device it is given.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace AnalyticsServer;

public sealed class SsdpResponder : IDisposable
{
    private static readonly IPAddress Group = IPAddress.Parse("239.255.255.250");

    private readonly UdpClient _socket;
    private readonly CancellationTokenSource _lifetime = new();

    /// <param name="devices">Each device by its search target, unique service name and description
    /// address.</param>
    public SsdpResponder(IReadOnlyList<(string SearchTarget, string Usn, Uri Location)> devices)
    {
        Devices = devices;
        _socket = new UdpClient();
        _socket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        _socket.Client.Bind(new IPEndPoint(IPAddress.Any, 1900));
        _socket.JoinMulticastGroup(Group, IPAddress.Loopback);
        _ = AnswerAsync();
    }

    public IReadOnlyList<(string SearchTarget, string Usn, Uri Location)> Devices { get; }

    private async Task AnswerAsync()
    {
        try
        {
            while (!_lifetime.IsCancellationRequested)
            {
                var request = await _socket.ReceiveAsync(_lifetime.Token);
                if (!IPAddress.IsLoopback(request.RemoteEndPoint.Address))
                    continue;
                var text = Encoding.UTF8.GetString(request.Buffer);
                if (!text.StartsWith("M-SEARCH * HTTP/1.1") || !text.Contains("ssdp:discover"))
                    continue;
                var target = text.Split("\r\n").FirstOrDefault(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))?[3..].Trim();
                foreach (var device in Devices.Where(d => target == "ssdp:all" || target == d.SearchTarget))
                {
                    var answer = Encoding.UTF8.GetBytes(
                        "HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\n" +
                        $"LOCATION: {device.Location}\r\nST: {device.SearchTarget}\r\nUSN: {device.Usn}\r\n\r\n");
                    await _socket.SendAsync(answer, request.RemoteEndPoint, _lifetime.Token);
                }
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
    }
}
