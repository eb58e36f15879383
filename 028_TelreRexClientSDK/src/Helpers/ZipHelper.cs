/*
 * Compresses a byte array into a GZip buffer and expands such a buffer back, entirely in memory.
 */
using System.IO.Compression;

namespace TelreRex.Client.SDK.Helpers;

public static class ZipHelper
{
	public static byte[] Zip(byte[] byteArray)
	{
		using (var sourceStream = new MemoryStream())
		{
			using (var compressionStream = new GZipStream(sourceStream, CompressionMode.Compress))
			{
				compressionStream.Write(byteArray, 0, byteArray.Length);
				// Closing the GZip stream flushes its last block and footer into the memory
				// stream; copying the array before that would give an incomplete buffer.
				compressionStream.Close();
				
				var result = sourceStream.ToArray();

				return result;
			}
		}
	}
	
	public static byte[] Unzip(byte[] zippedBuffer)
	{
		using (var stream = new MemoryStream(zippedBuffer)) 
		{
			using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress)) 
			{
				using (var resultStream = new MemoryStream())
				{
					decompressionStream.CopyTo(resultStream);
					return resultStream.ToArray();
				}
			}
		}
	}
}
