/*
 * Describes one object class type for a channel filter, with equality based only on that type; two
 * shared instances are exposed, and Equals and GetHashCode agree, so instances work as set or
 * dictionary keys.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Filter object settings.
    /// </summary>
    public class FilterObjectSettings : IEquatable<FilterObjectSettings>
    {
        /// <summary>
        /// All known object types.
        /// </summary>
        public static FilterObjectSettings AllObjectTypes { get; } = new FilterObjectSettings();

        /// <summary>
        /// Shared instance set to Unclassified; it equals any other instance whose ObjectType is
        /// also Unclassified.
        /// </summary>
        public static FilterObjectSettings UnclassifiedObjectSetting { get; } = new()
            { ObjectType = ObjectClassType.Unclassified };

        /// <summary>
        /// Type of object.
        /// </summary>
        public ObjectClassType ObjectType { get; set; }

        public bool Equals(FilterObjectSettings? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return ObjectType == other.ObjectType;
        }

        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime types must match exactly, so an instance of a derived type never equals
            // a base instance.
            return obj.GetType() == GetType() && Equals((FilterObjectSettings)obj);
        }

        public override int GetHashCode()
        {
            // Hashing only ObjectType gives equal instances equal hashes.
            return ObjectType.GetHashCode();
        }
    }
}
