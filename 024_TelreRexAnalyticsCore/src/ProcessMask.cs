/*
 * Holds a mask as base64 text of deflate-compressed bytes and unpacks it into a byte grid.
 */
using System.IO.Compression;

namespace TelreRex.Analytics.SDK;

public record ProcessMask(int Height, int Width, String Data)
{
    public byte[,] GetMask()
    {
        var decodedBytes = Convert.FromBase64String(Data);
        var unpacked = Deflate.Decompress(decodedBytes);

        // The first index is Width. BlockCopy fills the grid row by row and throws if the unpacked
        // data is longer than Width × Height.
        byte[,] mask = new byte[Width, Height];
        Buffer.BlockCopy(unpacked, 0, mask, 0, unpacked.Length);
        return mask;
    }
}
