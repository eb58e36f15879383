using System.Collections;

namespace TelreRex;

/// <summary>
/// A set of flags, one per channel, such as the channels that a record or a filter holds. Bits
/// past the end read as false.
/// </summary>
public readonly struct TelreRexMask : IEnumerable<bool>, IEquatable<TelreRexMask>
{
	private readonly bool[] _bits;

	public TelreRexMask(bool[] bits)
	{
		_bits = (bool[])(bits ?? throw new ArgumentNullException(nameof(bits))).Clone();
	}

	/// <summary>
	/// The first <paramref name="count"/> bits of two 64-bit words, low word first.
	/// </summary>
	public TelreRexMask(ulong low, ulong high, int count)
	{
		_bits = new bool[count];
		for (var i = 0; i < count; i++)
			_bits[i] = ((i < 64 ? low >> i : high >> (i - 64)) & 1) != 0;
	}

	public static TelreRexMask Create(ushort mask) => new(mask, 0, 16);

	public static TelreRexMask Create(uint mask) => new(mask, 0, 32);

	public static TelreRexMask Create(uint mask0, uint mask1, uint mask2, uint mask3)
		=> new(mask0 | (ulong)mask1 << 32, mask2 | (ulong)mask3 << 32, 128);

	public int Count => _bits?.Length ?? 0;

	public bool this[int index] => Get(index);

	public bool IsEmpty => !this.Any(bit => bit);

	public bool Get(int index) => index >= 0 && index < Count && _bits[index];

	/// <summary>
	/// The bits set in both masks, as long as this one.
	/// </summary>
	public TelreRexMask And(TelreRexMask other)
	{
		var bits = new bool[Count];
		for (var i = 0; i < bits.Length; i++)
			bits[i] = Get(i) && other.Get(i);
		return new TelreRexMask(bits);
	}

	public static TelreRexMask operator &(TelreRexMask left, TelreRexMask right) => left.And(right);

	/// <summary>
	/// The bits set in either mask, as long as the longer one.
	/// </summary>
	public static TelreRexMask operator |(TelreRexMask left, TelreRexMask right)
	{
		var bits = new bool[Math.Max(left.Count, right.Count)];
		for (var i = 0; i < bits.Length; i++)
			bits[i] = left.Get(i) || right.Get(i);
		return new TelreRexMask(bits);
	}

	public static bool operator ==(TelreRexMask left, TelreRexMask right) => left.Equals(right);

	public static bool operator !=(TelreRexMask left, TelreRexMask right) => !left.Equals(right);

	public bool Equals(TelreRexMask other) => Count == other.Count && this.SequenceEqual(other);

	public override bool Equals(object obj) => obj is TelreRexMask other && Equals(other);

	public override int GetHashCode()
	{
		var hash = Count;
		for (var i = 0; i < Count; i++)
			hash = hash * 31 + (_bits[i] ? 1 : 0);
		return hash;
	}

	public IEnumerator<bool> GetEnumerator() => ((IEnumerable<bool>)(_bits ?? Array.Empty<bool>())).GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
