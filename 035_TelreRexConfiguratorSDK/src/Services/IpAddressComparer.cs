using System.Net;

namespace TelreRex.Configurator.SDK.Services;

/// <summary>
/// Orders hosts by address, byte by byte, so 10.0.0.9 comes before 10.0.0.10; IPv4 before IPv6,
/// and addresses before names, which are ordered as text.
/// </summary>
internal class IpAddressComparer : IComparer<string>
{
    public int Compare(string? x, string? y)
    {
        var xIsAddress = IPAddress.TryParse(x, out var xAddress);
        var yIsAddress = IPAddress.TryParse(y, out var yAddress);
        if (!xIsAddress || !yIsAddress)
            return xIsAddress == yIsAddress ? string.Compare(x, y, StringComparison.OrdinalIgnoreCase) : (xIsAddress ? -1 : 1);

        var xBytes = xAddress!.GetAddressBytes();
        var yBytes = yAddress!.GetAddressBytes();
        if (xBytes.Length != yBytes.Length)
            return xBytes.Length.CompareTo(yBytes.Length);
        for (var i = 0; i < xBytes.Length; i++)
        {
            if (xBytes[i] != yBytes[i])
                return xBytes[i].CompareTo(yBytes[i]);
        }
        return 0;
    }
}
