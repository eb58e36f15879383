// Stand-in for Rssdp's SocketFactory: UDP sockets on one local address.
using System.Net;
using System.Net.Sockets;

namespace Rssdp;

public sealed class SocketFactory
{
    private readonly IPAddress _localAddress;

    public SocketFactory(string ipAddress) => _localAddress = IPAddress.Parse(ipAddress);

    /// <summary>
    /// A socket on a free port of the address, whose multicast leaves through that address's
    /// interface.
    /// </summary>
    internal UdpClient CreateUdpSocket()
    {
        var client = new UdpClient(new IPEndPoint(_localAddress, 0));
        client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, _localAddress.GetAddressBytes());
        return client;
    }
}
