namespace TelreRex.Analytics.Core.Helpers;

/// <summary>
/// A NAL unit's payload (RBSP) from its encoded form: each emulation prevention byte, the 3 of a
/// 00 00 03 sequence, is dropped.
/// </summary>
public static class RbspConversion
{
    public static ReadOnlySpan<byte> Decode(ReadOnlySpan<byte> buffer)
    {
        var result = new byte[buffer.Length];
        var length = 0;
        var zeros = 0;
        foreach (var b in buffer)
        {
            if (zeros >= 2 && b == 3)
            {
                zeros = 0;
                continue;
            }

            zeros = b == 0 ? zeros + 1 : 0;
            result[length++] = b;
        }

        return result.AsSpan(0, length);
    }

    // The form ConfigGUI's (012) depth frames call.
    public static byte[] Decode(byte[] buffer) => Decode(buffer.AsSpan()).ToArray();
}
