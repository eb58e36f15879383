/*
 * Reads primitive values, marshalled structures, byte arrays and strings in sequence from a byte
 * array or array segment, advancing Position after each read. Position indexes the whole array,
 * while Length and Remaining describe the segment. Fixed-size reads check space first and then
 * copy bytes through a pinned pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;

namespace TelreRex.Utils
{
    internal unsafe struct BytesReader
    {
        private readonly byte[] _buffer;
        /// <summary>
        /// Start of the segment in the array; Remaining subtracts it so Position can stay absolute.
        /// </summary>
        private readonly int _offset;

        public BytesReader([NotNull] byte[] buffer)
        {
            _buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
            Position = 0;
            _offset = 0;
            Length = buffer.Length;
        }

        public BytesReader(ArraySegment<byte> buffer)
        {
            _buffer = buffer.Array;
            // Reading starts at the segment's offset, so offset 10 with count 4 gives Position 10
            // and Remaining 4.
            Position = buffer.Offset;
            _offset = buffer.Offset;
            Length = buffer.Count;
        }

        public int Position { get; private set; }
        public int Length { get; }
        public int Remaining => Length - (Position - _offset);

        private void EnsureAvailable(int size)
        {
            // Space is measured up to the end of the underlying array, and a negative Position
            // also throws IndexOutOfRangeException.
            if (Position < 0 || size > _buffer.Length - Position)
                throw new IndexOutOfRangeException();
        }

        public T Read<T>()
            where T : struct
        {
            // The size follows the marshalled layout of T, which can differ from its managed size.
            var size = Marshal.SizeOf<T>();
            EnsureAvailable(size);
            fixed (byte* ptr = &_buffer[Position])
            {
                Position += size;
                return (T) Marshal.PtrToStructure(new IntPtr(ptr), typeof(T));
            }
        }

        public bool TryRead<T>([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out T? result) where T : struct
        {
            var size = Marshal.SizeOf<T>();
            // When the array end is too close, this returns false with null instead of throwing.
            if (Position + size > _buffer.Length)
            {
                result = null;
                return false;
            }

            result = Read<T>();
            return true;
        }

        /// <summary>
        /// Single-byte reads skip EnsureAvailable and rely on the array's own bounds check.
        /// </summary>
        public sbyte ReadSByte() => (sbyte) _buffer[Position++];

        public byte ReadByte() => _buffer[Position++];

        public short ReadInt16()
        {
            EnsureAvailable(2);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 2;
                // Bytes are taken in the machine's native byte order, with no endianness
                // conversion.
                return *(short*) p;
            }
        }

        public ushort ReadUInt16()
        {
            EnsureAvailable(2);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 2;
                return *(ushort*) p;
            }
        }

        public int ReadInt32()
        {
            EnsureAvailable(4);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 4;
                return *(int*) p;
            }
        }

        public uint ReadUInt32()
        {
            EnsureAvailable(4);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 4;
                return *(uint*) p;
            }
        }

        public long ReadInt64()
        {
            EnsureAvailable(8);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 8;
                return *(long*) p;
            }
        }

        public ulong ReadUInt64()
        {
            EnsureAvailable(8);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 8;
                return *(ulong*) p;
            }
        }

        public byte[] ReadBytes(int count)
        {
            var result = new byte[count];
            // The bytes are copied into a new array; Buffer.BlockCopy throws ArgumentException if
            // fewer than count bytes remain.
            Buffer.BlockCopy(_buffer, Position, result, 0, count);
            Position += count;
            return result;
        }

        public float ReadFloat()
        {
            EnsureAvailable(4);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 4;
                return *(float*) p;
            }
        }

        public double ReadDouble()
        {
            EnsureAvailable(8);
            fixed (byte* p = &_buffer[Position])
            {
                Position += 8;
                return *(double*) p;
            }
        }

        public string ReadString(int count, Encoding encoding)
        {
            // A count past the array end is clamped, so with 10 bytes, Position 8 and count 5,
            // only two bytes are decoded.
            var size = Position + count > _buffer.Length ? _buffer.Length - Position : count;
            if (size <= 0)
                return string.Empty;

            var result = encoding.GetString(_buffer, Position, size);
            // Position advances by bytes consumed, not by characters returned.
            Position += size;
            return result;
        }
    }
}
