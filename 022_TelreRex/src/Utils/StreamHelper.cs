/*
 * Writes a whole byte array to a stream in a single Write call.
 */
using System.IO;

namespace TelreRex.Utils
{
    public static class StreamHelper
    {
        public static void WriteBytes(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
