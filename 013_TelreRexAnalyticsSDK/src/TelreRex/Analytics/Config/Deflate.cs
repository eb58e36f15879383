/*
 * Wraps System.IO.Compression.DeflateStream to turn a byte array into raw deflate data and back,
 * buffering everything in memory streams.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TelreRex.Analytics.Config
{
    public static class Deflate
    {
        public static Byte[] Compress(Byte[] data)
        {
            using (var compressStream = new MemoryStream())
            {
                using (var compressor = new System.IO.Compression.DeflateStream(compressStream, System.IO.Compression.CompressionMode.Compress))
                {
                    compressor.Write(data, 0, data.Length);
                }
                // Read only after the compressor's using block ends: disposing it writes the final
                // compressed block, so reading earlier would return truncated data.
                return compressStream.ToArray();
            }
        }

        public static Byte[] Decompress(Byte[] data)
        {
            using (var compressStream = new MemoryStream(data))
            {
                using (var decompressor = new MemoryStream())
                {
                    using (var decompressStream = new System.IO.Compression.DeflateStream(compressStream, System.IO.Compression.CompressionMode.Decompress))
                    {
                        // Copies until the deflate stream reports its end, so the whole
                        // decompressed payload is held in memory.
                        decompressStream.CopyTo(decompressor);
                    }
                    return decompressor.ToArray();
                }
            }
        }
    }
}
