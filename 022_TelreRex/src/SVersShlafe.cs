/*
 * Value type holding the fire flag, duty flag and state decoded for one of the 24 TVers entries,
 * with equality over all three fields.
 */
using System;

namespace TelreRex
{
    internal struct SVersShlafe : IEquatable<SVersShlafe>
    {
        /// <summary>
        /// Setters are internal so that TVers can update entries in place inside its array.
        /// </summary>
        public bool IsFire { get; internal set; }
        public bool IsDuty { get; internal set; }
        public EVersState State { get; internal set; }

        public SVersShlafe(bool isFire, bool isDuty, EVersState state)
        {
            IsFire = isFire;
            IsDuty = isDuty;
            State = state;
        }

        public static readonly SVersShlafe Empty = new SVersShlafe(false, false, EVersState.Normal);

        public static bool operator ==(SVersShlafe c1, SVersShlafe c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(SVersShlafe c1, SVersShlafe c2)
        {
            return !c1.Equals(c2);
        }

        public bool Equals(SVersShlafe other)
        {
            return IsFire == other.IsFire && IsDuty == other.IsDuty && State == other.State;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A boxed value of any other type returns false; the cast is reached only after the
            // type test.
            return obj is SVersShlafe && Equals((SVersShlafe) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the three fields by multiplying by the prime 397 and XOR-ing; unchecked
                // lets the multiplication wrap instead of throwing in a checked build.
                int hashCode = IsFire.GetHashCode();
                hashCode = (hashCode * 397) ^ IsDuty.GetHashCode();
                hashCode = (hashCode * 397) ^ (byte) State;
                return hashCode;
            }
        }
    }
}
