/*
 * Compresses and decompresses byte arrays as raw deflate data, with no gzip or zlib header,
 * through in-memory streams, so Decompress reverses Compress.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace TelreRex.Analytics.SDK
{
    public static class Deflate
    {
        public static byte[] Compress(byte[] data)
        {
            using (var outputStream = new MemoryStream())
            {
                // The DeflateStream must be disposed before ToArray, because disposing writes the
                // final compressed block; ToArray still works after outputStream is closed.
                using (var zipStream = new DeflateStream(outputStream, CompressionMode.Compress))
                    zipStream.Write(data, 0, data.Length);

                return outputStream.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var inputStream = new MemoryStream(data))
            using (var outputStream = new MemoryStream())
            {
                using (var zipStream = new DeflateStream(inputStream, CompressionMode.Decompress))
                    zipStream.CopyTo(outputStream);


                return outputStream.ToArray();
            }
        }
    }
}
