/*
 * Frames packets with a fixed-size header that must pass the magic check and that holds the body
 * length as a 32-bit value at offset 12.
 */
using System;
using System.Buffers;
using System.Net.Sockets;

using TelreRex.Networking;

namespace TelreRex;

class TelreRexFramer : FixedHeaderFramer
{
    /// <summary>
    /// 4 MiB (4 × 1024 × 1024), passed to the base framer as its size limit.
    /// </summary>
    const int MaxPacketSize = 4194304;

    public TelreRexFramer()
        : base(PacketConsts.HeaderSize, MaxPacketSize)
    {
    }

    static void CheckMagicSequence(byte[] header)
    {
        if (!PacketConsts.IsMagicSequence(header))
            throw new NetworkProtocolException("MAGIC");
    }

    protected override int GetBodyLengthFromHeader(byte[] header)
    {
        CheckMagicSequence(header);
        return BitConverter.ToInt32(header, 12);
    }
}
