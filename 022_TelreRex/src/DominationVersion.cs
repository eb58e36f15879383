/*
 * Wraps a System.Version and normalises it on construction: from 2.0.1 on, an odd minor number
 * marks a 64-bit build and is stepped down to the even minor below it. As a result, both builds of
 * one release compare, hash and print as the same version. Comparison, equality and the operators
 * all work on this translated value, and Is64Bit keeps the flag that the translation removed.
 */
using System;
using System.Collections.Generic;

namespace TelreRex{
    public class DominationVersion : IComparable<DominationVersion>
    {
        private readonly Version _version;
        private readonly bool _is64Bit;

        public int Major => _version.Major;
        public int Minor => _version.Minor;
        public int Build => _version.Build;
        public int Revision => _version.Revision;
        public bool Is64Bit => _is64Bit;
        
        public DominationVersion(Version version)
        {
            TranslateVersion(version, out _version, out _is64Bit);
        }
        
        private static void TranslateVersion(Version original, out Version translated, out bool is64Bit)
        {
            // Versions below 2.0.1 are kept unchanged and always reported as 32-bit; a Version
            // with fewer parts sorts lower, so 2.0 is below 2.0.1.
            if (original < new Version(2, 0, 1))
            {
                translated = original;
                is64Bit = false; 
                return;
            }

            is64Bit = (original.Minor % 2) == 1;
            if (!is64Bit)
            {
                translated = original;
                return;
            }

            // A version built without a revision or build keeps that part at -1, so it is rebuilt with
            // fewer parts rather than passing -1 to the constructor, which would throw.
            translated = (original.Revision >= 0) 
                ? new Version(original.Major, original.Minor - 1, original.Build, original.Revision) 
                : (original.Build >= 0)
                    ? new Version(original.Major, original.Minor - 1, original.Build)
                    : new Version(original.Major, original.Minor - 1);
        }

        /// <summary>
        /// Orders by the translated version, so a 64-bit and a 32-bit build of the same release
        /// compare as 0; a null other sorts below any instance.
        /// </summary>
        public int CompareTo(DominationVersion other)
        {
            if (ReferenceEquals(this, other)) return 0; // optimization
            if (ReferenceEquals(null, other)) return 1;
            
            return Comparer<Version>.Default.Compare(_version, other._version);
        }

        protected bool Equals(DominationVersion other)
        {
            return Equals(_version, other?._version);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DominationVersion) obj);
        }

        public override int GetHashCode()
        {
            return _version != null ? _version.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return _version.ToString();
        }

        /// <summary>
        /// Two nulls are equal; otherwise equality is by translated version, so the bitness flag
        /// takes no part.
        /// </summary>
        public static bool operator ==(DominationVersion v1, DominationVersion v2)
        {
            if (v1 is null)
            {
                return v2 is null;
            }
            
            return v1.Equals(v2);
        }

        public static bool operator !=(DominationVersion v1, DominationVersion v2)
        {
            return !(v1 == v2);
        }


        /// <summary>
        /// Throws when the left operand is null; &gt; and &gt;= swap their operands onto this
        /// operator and &lt;=, so they throw when the right operand is null instead.
        /// </summary>
        public static bool operator <(DominationVersion v1, DominationVersion v2)
        {
            if (v1 is null)
                throw new ArgumentNullException(nameof(v1));
            
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(DominationVersion v1, DominationVersion v2)
        {
            if (v1 is null)
                throw new ArgumentNullException(nameof(v1));
            
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >(DominationVersion v1, DominationVersion v2)
        {
            return v2 < v1;
        }

        public static bool operator >=(DominationVersion v1, DominationVersion v2)
        {
            return v2 <= v1;
        }
    }
}
