using System;
using System.IO;

namespace TelreRex.MobileApp.Shared
{
    /// <summary>
    /// Reads a byte array bit by bit, most significant bit first: the u(n) and ue(v) reads of the
    /// H.26x parameter sets. Reading past the end throws.
    /// </summary>
    internal class BitReader
    {
        private byte[] _data = Array.Empty<byte>();
        private int _position;

        public bool AvailableData => _position < _data.Length * 8;

        /// <summary>
        /// Whole bytes left from the current position.
        /// </summary>
        public int AvailableBytes => (_data.Length * 8 - _position) / 8;

        public void Reset(byte[] data)
        {
            _data = data;
            _position = 0;
        }

        /// <summary>
        /// Reads count bits; of a field wider than 32 bits the low 32 are returned.
        /// </summary>
        public uint GetBits(int count)
        {
            if (count > _data.Length * 8 - _position)
                throw new EndOfStreamException();

            uint value = 0;
            for (var i = 0; i < count; i++, _position++)
                value = (value << 1) | (uint)((_data[_position >> 3] >> (7 - (_position & 7))) & 1);
            return value;
        }

        /// <summary>
        /// Exp-Golomb code: n leading zeros, a one, then n bits; the value is 2^n - 1 plus those bits.
        /// </summary>
        public uint GetUEValue()
        {
            var zeros = 0;
            while (GetBits(1) == 0)
                zeros++;
            return (uint)((1L << zeros) - 1 + GetBits(zeros));
        }
    }
}
