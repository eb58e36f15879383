using System.Collections;
using System.Net;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// The IPv4 subnet of an adapter: its prefix length and the first and last host addresses.
/// </summary>
internal static class AdapterSubnet
{
    public static bool TryGetPrefixLength(string? mask, out int prefixLength)
    {
        prefixLength = 0;
        if (!IPAddress.TryParse(mask, out var maskAddress))
            return false;
        prefixLength = new BitArray(maskAddress.GetAddressBytes()).Cast<bool>().Count(bit => bit);
        return true;
    }

    public static bool TryGetHostsRange(string? ip, string? mask, out IPAddress first, out IPAddress last, out int prefixLength)
    {
        first = last = IPAddress.None;
        if (!IPAddress.TryParse(ip, out var address) || !TryGetPrefixLength(mask, out prefixLength))
        {
            prefixLength = 0;
            return false;
        }

        var addressBytes = address.GetAddressBytes();
        var maskBytes = IPAddress.Parse(mask!).GetAddressBytes();
        var network = addressBytes.Select((b, i) => (byte)(b & maskBytes[i])).ToArray();
        var broadcast = addressBytes.Select((b, i) => (byte)(b | ~maskBytes[i])).ToArray();
        network[^1]++;
        broadcast[^1]--;
        first = new IPAddress(network);
        last = new IPAddress(broadcast);
        return true;
    }
}
