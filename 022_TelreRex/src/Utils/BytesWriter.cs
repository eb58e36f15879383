/*
 * Writes primitive values, byte arrays and encoded strings in sequence into a fixed byte array,
 * advancing Position by the bytes written. Multi-byte values go through a pinned pointer in the
 * machine's native byte order after a space check.
 */
using System;
using System.Text;
using JetBrains.Annotations;

namespace TelreRex.Utils
{
    internal unsafe struct BytesWriter
    {
        private readonly byte[] _buffer;

        public int Position { get; private set; }
        public int Length { get; }

        public BytesWriter([NotNull] byte[] buffer)
        {
            _buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
            Position = 0;
            Length = _buffer.Length;
        }

        private void EnsureAvailable(int size)
        {
            // Throws IndexOutOfRangeException when size bytes do not fit before the array end or
            // when Position is negative.
            if (Position < 0 || size > _buffer.Length - Position)
                throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Single-byte writes have no space check; the array indexer throws at the end.
        /// </summary>
        public void Write(sbyte value) => _buffer[Position++] = (byte) value;

        public void Write(byte value) => _buffer[Position++] = value;

        public void Write(short value)
        {
            EnsureAvailable(2);
            fixed (byte* ptr = &_buffer[Position])
                *(short*) ptr = value;
            Position += 2;
        }

        public void Write(ushort value)
        {
            EnsureAvailable(2);
            fixed (byte* ptr = &_buffer[Position])
                *(ushort*) ptr = value;
            Position += 2;
        }

        public void Write(int value)
        {
            EnsureAvailable(4);
            fixed (byte* ptr = &_buffer[Position])
                *(int*) ptr = value;
            Position += 4;
        }

        public void Write(uint value)
        {
            EnsureAvailable(4);
            // The cast keeps the same 32 bits, so values above int.MaxValue come back unchanged
            // through ReadUInt32.
            fixed (byte* ptr = &_buffer[Position])
                *(int*) ptr = (int) value;
            Position += 4;
        }

        public void Write(long value)
        {
            EnsureAvailable(8);
            fixed (byte* ptr = &_buffer[Position])
                *(long*) ptr = value;
            Position += 8;
        }

        public void Write(ulong value)
        {
            EnsureAvailable(8);
            fixed (byte* ptr = &_buffer[Position])
                *(long*) ptr = (long) value;
            Position += 8;
        }

        public void Write(byte[] data)
        {
            // Buffer.BlockCopy throws ArgumentException if data does not fit, and no length prefix
            // is written.
            Buffer.BlockCopy(data, 0, _buffer, Position, data.Length);
            Position += data.Length;
        }

        public void Write(string value, Encoding encoding)
        {
            // Only the encoded bytes are written, with no length or terminator; Encoding.GetBytes
            // throws ArgumentException when they do not fit.
            var count = encoding.GetBytes(value, 0, value.Length, _buffer, Position);
            Position += count;
        }
    }
}
