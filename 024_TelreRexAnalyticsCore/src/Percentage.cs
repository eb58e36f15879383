/*
 * Wraps a fraction from 0 to 1 as an immutable value, checked once in the constructor. Every
 * comparison, equality test, hash and formatting call then works on that stored float, and
 * whole-number percents convert in implicitly.
 */
using System;

namespace TelreRex.Analytics.Core
{
    [Serializable]
    public readonly struct Percentage : IFormattable, IComparable, IComparable<Percentage>, IEquatable<Percentage>
    {
        public float Value { get; }

        public Percentage(float value)
        {
            // Both bounds are inclusive, so 0 and 1.0 are accepted.
            if (value < 0 || value > 1.0)
                throw new ArgumentOutOfRangeException(nameof(value));

            Value = value;       
        }

        /// <summary>
        /// The cast truncates toward zero, so 0.257 gives 25, not 26.
        /// </summary>
        public int IntValue => (int)(Value * 100);

        #region Comparison operators
        public static bool operator >(Percentage p1, Percentage p2) => p1.Value > p2.Value;
        public static bool operator <(Percentage p1, Percentage p2) => p1.Value < p2.Value;
        public static bool operator >=(Percentage p1, Percentage p2) => p1.Value >= p2.Value;
        public static bool operator <=(Percentage p1, Percentage p2) => p1.Value <= p2.Value;
        public static bool operator ==(Percentage p1, Percentage p2) => p1.Value == p2.Value;
        public static bool operator !=(Percentage p1, Percentage p2) => p1.Value != p2.Value;
        #endregion

        #region Type conversion
        public static implicit operator Percentage(int percent)
            => new Percentage(percent / 100f);
        #endregion

        #region IComparable implementation
        public int CompareTo(Percentage other) => Value.CompareTo(other.Value);
        #endregion

        #region IEquatable implementation
        public bool Equals(Percentage other) => Value == other.Value;
        #endregion

        #region Object overrides
        public override bool Equals(object obj)
        {
            if (obj is Percentage converted)
                return Equals(converted);

            return false;
        }

        public override int GetHashCode() => Value.GetHashCode();
        #endregion

        #region Class interface implementations
        public int CompareTo(object obj)
        {
            // Null sorts before any Percentage, so an instance always compares greater than null.
            if (obj == null) return 1;

            if (obj is Percentage p)
                return CompareTo(p);

            // An object of any other type cannot be ordered against this struct.
            throw new ArgumentException("Argument must be Percentage!", nameof(obj));
        }
        #endregion

        #region IFormattable implementation
        public string ToString(string format, IFormatProvider formatProvider) => 
            string.Format(formatProvider, format ?? "{0}", Value);
        #endregion
    }
}
