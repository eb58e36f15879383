using System;
using System.Collections;
using System.Linq;
using System.Net;

namespace TelreRex.Messaging;

/// <summary>
/// Builds the PingRange request for a range of addresses that must lie in one subnet and span fewer
/// than 1024 addresses.
/// </summary>
internal sealed class ScanFreeIpCommand : StringCommand
{
    private readonly IPAddress _firstIp;
    private readonly IPAddress _lastIp;
    private readonly int _prefixLength;

    internal override StringCommands Command { get; } = StringCommands.ONVIFSETUP;
    
    public ScanFreeIpCommand(IPAddress firstIp, IPAddress lastIp, int prefixLength) 
    {
        if (firstIp.AddressFamily != lastIp.AddressFamily)
        {
            throw new ArgumentException("firstIP and lastIp should have the same AddressFamily");
        }

        // Taking the first prefix-length bits keeps only the network bits, so the two sequences
        // compare equal only when both addresses share the subnet.
        var bitsFirst = ToBits(firstIp).Take(prefixLength);
        var bitsLast = ToBits(lastIp).Take(prefixLength);
        if (!bitsFirst.SequenceEqual(bitsLast))
        {
            throw new ArgumentException("firstIp and lastIp should be in the same subnetwork");
        }

        // The host part is what is left after the prefix. For IPv4 with prefix 24 this is 8 bits;
        // IPv6 with prefix 32 leaves 96 bits and fails the 64-bit check below.
        var firstIpTail = ToBits(firstIp).Skip(prefixLength).ToArray();
        var lastIpTail = ToBits(lastIp).Skip(prefixLength).ToArray();

        if (firstIpTail.Length > 64 || lastIpTail.Length > 64)
        {
            throw new ArgumentException("Distance between firstIp and lastIP should be lesser than 1024");
        }

        // Eight bytes hold up to 64 host bits, so each tail can be read as one ulong.
        var firstIpTailBytes = new byte[8];
        var lastIpTailBytes = new byte[8];
        
        new BitArray(Enumerable.Reverse(firstIpTail).ToArray()).CopyTo(firstIpTailBytes, 0);
        new BitArray(Enumerable.Reverse(lastIpTail).ToArray()).CopyTo(lastIpTailBytes, 0);

        // The tails are reversed so the least significant host bit comes first, giving the host
        // numbers. When last is below first, the unsigned subtraction wraps to a huge value and
        // the range is rejected.
        var minIpAddress = BitConverter.ToUInt64(firstIpTailBytes, 0);
        var maxIpAddress = BitConverter.ToUInt64(lastIpTailBytes, 0);

        if (maxIpAddress - minIpAddress >= 1024)
        {
            throw new ArgumentException("Distance between firstIp and lastIP should be lesser than 1024");
        }

        _firstIp = firstIp;
        _lastIp = lastIp;
        _prefixLength = prefixLength;
    }

    protected override string GetText(int protocolVersion)
    {
        return $"PingRange {_firstIp} {_lastIp} {_prefixLength}";
    }

    private static bool[] ToBits(IPAddress address) =>
        address.GetAddressBytes().SelectMany(b => Enumerable.Range(0, 8).Select(i => (b & (0x80 >> i)) != 0)).ToArray();
}
