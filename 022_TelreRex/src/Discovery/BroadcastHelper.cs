/*
 * Works out where UDP discovery packets go and builds the socket that sends them and receives the
 * replies. GetAllPoints returns the targets: either the single point named by an environment
 * setting, or the limited broadcast address plus a directed broadcast for each IPv4 address on
 * every running adapter, all on one port. CreateBroadcastClient makes an IPv4 socket that may
 * broadcast, keeps its packets on the local link and is bound to that same port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TelreRex.Discovery;

internal static class BroadcastHelper
{
    public static IReadOnlyList<IPEndPoint> GetAllPoints(ushort broadcastPort)
    {
        // The setting TELREREX_DISCOVERY_ENDPOINT (host:port) sends the discovery to that one point
        // instead, such as a server on this machine.
        var endpoint = Environment.GetEnvironmentVariable("TELREREX_DISCOVERY_ENDPOINT");
        if (!string.IsNullOrEmpty(endpoint))
            return new[] { IPEndPoint.Parse(endpoint) };

        var adapterProperties = NetworkInterface.GetAllNetworkInterfaces()
            .Where(networkInterface => networkInterface.Supports(NetworkInterfaceComponent.IPv4)
                && networkInterface.OperationalStatus == OperationalStatus.Up)
            .Select(networkInterface => networkInterface.GetIPProperties()); 
            
        var result = new List<IPEndPoint>() { new(IPAddress.Broadcast, broadcastPort) };
            
        var broadcastPoints = adapterProperties
            .SelectMany(adapterProperties => adapterProperties.UnicastAddresses)
            .Where(ua => ua.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(ua => new IPEndPoint(ToBroadcastAddress(ua.Address, ua.IPv4Mask), broadcastPort));
        result.AddRange(broadcastPoints);
        return result;
    }
    
    private static IPAddress ToBroadcastAddress(IPAddress address, IPAddress mask)
    {
        var ip = address.GetAddressBytes();
        var subnetMask = mask.GetAddressBytes().Select(b => (byte)~b).ToArray();
        var result = new byte[4];

        for (var i = 0; i < result.Length; i++)
            result[i] = (byte)(ip[i] | subnetMask[i]);
        return new IPAddress(result);
    }

    public static UdpClient CreateBroadcastClient(ushort broadcastPort) {
        var broadcaster = new UdpClient(AddressFamily.InterNetwork) {
            Client = {
                ReceiveTimeout = 5000, 
                SendTimeout = 1000
            }
        };
        
        broadcaster.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
        broadcaster.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, true);
        // Broadcast is allowed, DontRoute is set and the TTL is 1, so packets do not leave the
        // local link.
        broadcaster.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, 1);
        broadcaster.EnableBroadcast = true;
        EnableNatTraversal(broadcaster);

        // Binding to the broadcast port on every local address means replies sent to that port
        // reach this same socket.
        broadcaster.Client.Bind(new IPEndPoint(IPAddress.Any, broadcastPort));
        return broadcaster;
    }

    private static void EnableNatTraversal(UdpClient client) {
        try
        {
            // NAT traversal is set only on Windows. A ProtocolOption error is ignored, but any
            // other socket error is thrown to the caller.
            if (OperatingSystem.IsWindows())
                client.AllowNatTraversal(true);
        }
        catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ProtocolOption) {
            // ignore
        }
    }
}
