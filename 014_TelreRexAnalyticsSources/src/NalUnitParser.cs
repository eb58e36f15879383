/*
 * Extracts the user-data payload of an SEI NAL unit from a buffer. It steps past a leading start
 * code, checks the NAL type and the SEI payload type, and reads the size, which is coded as a run
 * of bytes. It then returns a copy of the payload, passing the buffer through
 * RbspConversion.Decode first in some cases. Any failed check gives false with an empty span.
 */
using System;
using TelreRex.Analytics.Core.Helpers;

namespace TelreRex.Analytics.Sources;

/// <summary>
/// https://en.wikipedia.org/wiki/Network_Abstraction_Layer
/// </summary>
public class NalUnitParser
{
    private static readonly byte[] NalLongMarker = new byte[]
    {
        0, 0, 0, 1
    };

    private static readonly byte[] NalShortMarker = new byte[]
    {
        0, 0, 1
    };

    private const byte SeiType = 0x06; /* nal_unit_type for SEI. */

    private const byte PayloadType = 5 /* H264_SEI_TYPE_USER_DATA_UNREGISTERED */;

    public static bool ReadSeiData(ReadOnlySpan<byte> buffer, out ReadOnlySpan<byte> userData)
    {
        if (buffer.Length < 4)
        {
            userData = null;
            return false;
        }

        // Only whether a marker is found is used: the header is read right after a start code of
        // that length at the buffer's start, so the offset is 4 for 00 00 00 01. The long marker
        // is tested first, since it contains the short one.
        var longMarkerIndex = SearchBytes(buffer, NalLongMarker);
        var shortMarkerIndex = SearchBytes(buffer, NalShortMarker);

        var offset = 0;
        if (longMarkerIndex >= 0)
            offset += NalLongMarker.Length;
        else if (shortMarkerIndex >= 0)
            offset += NalShortMarker.Length;
        else
            offset = 0;

        // The whole header byte must be 0x06, and the next byte, the SEI payload type, must be 5.
        if (buffer.Length < offset + 2 || buffer[offset++] != SeiType)
        {
            userData = null;
            return false;
        }

        if (buffer[offset++] != PayloadType)
        {
            userData = null;
            return false;
        }
        
        int payloadSize = 0;
        byte sizeByte;
        // Size bytes add up while each one is 0xFF: FF FF 10 gives 255 + 255 + 16 = 526.
        do
        {
            if (offset >= buffer.Length)
            {
                userData = null;
                return false;
            }

            sizeByte = buffer[offset++];
            payloadSize += sizeByte;
        } while (sizeByte == 0xff);

        // payloadSize below serves only as a test for decoding. Traced, decoding is skipped when
        // the buffer ends before the declared payload or exactly one byte after it, and runs
        // otherwise.
        var userDataSize = payloadSize;
        if (buffer.Length < payloadSize + offset)
            payloadSize = buffer.Length - offset;
        else if (buffer.Length - 1 > payloadSize + offset)
            payloadSize = buffer.Length - offset - 1;
        else
            payloadSize++;

        var decodedBuffer = buffer;

        if (buffer.Length - offset != payloadSize)
            decodedBuffer = RbspConversion.Decode(buffer);

        if (decodedBuffer.Length < offset)
        {
            userData = null;
            return false;
        }

        // The result is copied to a new array, so it does not depend on the caller's buffer, and
        // ends with the payload, before the stop bit and any following unit.
        userData = new ReadOnlySpan<byte>(decodedBuffer.ToArray(), offset, Math.Min(userDataSize, decodedBuffer.Length - offset));
        return true;
    }
    
    /// <summary>
    /// Returns the first index where needle occurs in full, or -1; a haystack shorter than needle
    /// returns -1 at once.
    /// </summary>
    private static int SearchBytes(ReadOnlySpan<byte> haystack, ReadOnlySpan<byte> needle)
    {
        var needleLen = needle.Length;
        var limit = haystack.Length - needleLen;
        for (var i = 0; i <= limit; i++)
        {
            var k = 0;
            for (; k < needleLen; k++)
                if (needle[k] != haystack[i + k])
                    break;

            if (k == needleLen) return i;
        }

        return -1;
    }
}
