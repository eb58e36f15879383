/*
 * Holds packet header sizes and a byte marker, with a check that a buffer starts with it and a
 * byte chosen from it by session key.
 */
using System;
using System.Text;

namespace TelreRex
{
    internal static class PacketConsts
    {
        private static readonly long Magic;

        public static readonly byte[] MagicBytes;

        public const int HeaderSize = 16;

        public const int ImageHeaderSize = 12;

        static PacketConsts()
        {
            MagicBytes = Encoding.ASCII.GetBytes("VIPAKSRU");
            Magic = BitConverter.ToInt64(MagicBytes, 0);
        }

        public static bool IsMagicSequence(byte[] array)
        {
            // Compares the first 8 bytes as one long in platform byte order, the same way Magic
            // was built.
            var val = BitConverter.ToInt64(array, 0);
            return val == Magic;
        }

        public static byte GetCypherKey(uint sessionKey)
        {
            // Key modulo marker length picks the byte: key 10 gives index 2.
            var index = (int)(sessionKey % MagicBytes.Length);
            return MagicBytes[index];
        }
    }
}
