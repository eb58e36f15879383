/*
 * Extension methods that wrap a byte array in a fixed-size MemoryStream for writing or reading;
 * writes cannot grow the array.
 */
using System.IO;

namespace TelreRex.Utils
{
    static class BinaryUtils
    {
        public static BinaryWriter Write(this byte[] buffer)
        {
            var stream = new MemoryStream(buffer);
            return new BinaryWriter(stream);
        }

        public static BinaryReader Read(this byte[] buffer)
        {
            var stream = new MemoryStream(buffer);
            return new BinaryReader(stream);
        }
    }
}
