/*
 * Maps 64-bit numbers to Guids counted up from a start Guid, and back: Convert adds the number to
 * the start's low 64 bits with a carry into the high half, and GetDiff subtracts the start's low
 * half from another Guid's, so GetDiff(Convert(n)) is n for every n.
 */
using System;

namespace TelreRex.Analytics.Core
{
	public class GuidGenerator
	{
		private readonly Guid _start;
		private readonly byte[] _startBytes;
		private readonly ulong _hi;
		private readonly ulong _lo;

		public GuidGenerator() : this(Guid.NewGuid())
		{
		}

		public GuidGenerator(Guid start)
		{
			_start = start;
			_startBytes = start.ToByteArray();
			var (hi, lo) = Split(_startBytes);
			_hi = hi;
			_lo = lo;
		}

		private static (ulong, ulong) Split(byte[] guidBytes)
		{
			// ToByteArray stores fields a, b and c little-endian, so their bytes are reversed to
			// give hi = a << 32 | b << 16 | c; lo is bytes d to k in order, and GetGuid undoes
			// both.
			var hi = (ulong)guidBytes[3] << 56
					| (ulong)guidBytes[2] << 48
					| (ulong)guidBytes[1] << 40
					| (ulong)guidBytes[0] << 32
					| (ulong)guidBytes[5] << 24
					| (ulong)guidBytes[4] << 16
					| (ulong)guidBytes[7] << 8
					| guidBytes[6];

			ulong lo = 0;
			lo |= (ulong)guidBytes[8] << 56;
			lo |= (ulong)guidBytes[9] << 48;
			lo |= (ulong)guidBytes[10] << 40;
			lo |= (ulong)guidBytes[11] << 32;
			lo |= (ulong)guidBytes[12] << 24;
			lo |= (ulong)guidBytes[13] << 16;
			lo |= (ulong)guidBytes[14] << 8;
			lo |= guidBytes[15];

			return (hi, lo);
		}

		private Guid Add(ulong hiAdd, ulong loAdd)
		{
			var hi = _hi + hiAdd;
			var lo = _lo + loAdd;
			// A wrapped sum is below the addend: ulong.MaxValue + 1 gives 0 and carries 1 into hi.
			if (lo < loAdd)
				hi++;
			return GetGuid(hi, lo);
		}

		public Guid Convert(ulong value)
		{
			return Add(0, value);
		}

		public ulong GetDiff(Guid other)
		{
			return Split(other.ToByteArray()).Item2 - _lo;
		}

		private static Guid GetGuid(ulong hi, ulong lo)
		{
			var a = (uint)(hi >> 32);
			var b = (ushort)(hi >> 16);
			var c = (ushort)hi;
			var d = (byte)(lo >> 56 & 0xFF);
			var e = (byte)(lo >> 48 & 0xFF);
			var f = (byte)(lo >> 40 & 0xFF);
			var g = (byte)(lo >> 32 & 0xFF);
			var h = (byte)(lo >> 24 & 0xFF);
			var i = (byte)(lo >> 16 & 0xFF);
			var j = (byte)(lo >> 8 & 0xFF);
			var k = (byte)(lo & 0xFF);
			return new Guid(a, b, c, d, e, f, g, h, i, j, k);
		}
	}
}
