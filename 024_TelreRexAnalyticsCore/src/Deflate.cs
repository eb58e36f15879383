/*
 * Round-trips byte arrays through raw DEFLATE, with no zlib or gzip header.
 */
using System.IO;
using System.IO.Compression;

namespace TelreRex.Analytics.Core
{
	public static class Deflate
	{
		public static byte[] Compress(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionMode.Compress))
					deflate.Write(data, 0, data.Length);

				// The DeflateStream is disposed first so its last block reaches output; that also
				// closes output, but MemoryStream.ToArray still works on a closed stream.
				return output.ToArray();
			}
		}

		public static byte[] Decompress(byte[] data)
		{
			using (var input = new MemoryStream(data))
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
					deflate.CopyTo(output);

				return output.ToArray();
			}
		}
	}
}
