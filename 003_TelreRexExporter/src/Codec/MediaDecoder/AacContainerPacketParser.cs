namespace TelreRex.Exporter.Codec.MediaDecoder;

/// <summary>
/// Reads the AAC frames that the video server packs one after another into an audio block, each
/// behind a 4-byte header whose bytes 2 and 3 give its length.
/// </summary>
public static class AacContainerPacketParser
{
    /// <summary>
    /// Copies the frame whose header starts at <paramref name="offset"/> to <paramref name="setData"/>
    /// and returns its length; bytes 0x01 and 0x40 give 1*32 + 64/8 = 40 bytes.
    /// </summary>
    public static int GetAacMessageSize(int offset, byte[] data, Action<byte[], int> setData)
    {
        if (offset < 0 || offset > data.Length - 4)
            throw new ArgumentOutOfRangeException(nameof(offset), offset, null);

        var size = data[offset + 2] * 32 + data[offset + 3] / 8;
        if (size > data.Length - (offset + 4))
            throw new InvalidDataException("AAC frame size exceeds the available audio data.");

        setData(data[(offset + 4)..(offset + 4 + size)], 0);
        return size;
    }
}
