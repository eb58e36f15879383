using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Channel video channel filter.
    /// </summary>
    public class ChannelFilter : IEquatable<ChannelFilter>
    {
        /// <summary>
        /// The channel's ID on the server.
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// List of filter event settings.
        /// </summary>
        /// <remarks>
        /// All object types of the specified event will be listened.
        /// </remarks>
        public List<FilterEventSettings> Events { get; set; }

        /// <summary>
        /// List of listened object types.
        /// </summary>
        /// <remarks>
        /// All events related with the specified object types will be listened.
        /// </remarks>
        public List<FilterObjectSettings> Objects { get; set; }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other"><see cref="ChannelFilter"/></param>
        /// <returns>Result.</returns>
        public bool Equals(ChannelFilter? other)
        {
            if (other == null)
            {
                return false;
            }

            // Same instance needs no field comparison.
            if(ReferenceEquals(this, other)) 
            {
                return true;
            }

            return ChannelID == other.ChannelID &&
                Equals(Events, other.Events) &&
                Equals(Objects, other.Objects);
        }

        /// <summary>
        /// Equals override object.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>Result.</returns>
        public override bool Equals(object? obj)
        {
            if (obj == null)
            {
                return false;
            }

            if(ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match keeps equality symmetric: a subclass instance never equals a base
            // ChannelFilter, even with the same fields.
            return obj.GetType() == GetType() && Equals((ChannelFilter)obj);
        }

        /// <summary>
        /// GetHashCode override
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Multiplication binds tighter than ^, so this is (ChannelID * 397) ^ events hash, and
            // a null list adds 0. Example: ChannelID 2 with null Events gives 794. Overflow wraps
            // in the default unchecked context.
            var hashCode = ChannelID * 397 ^ (Events != null ? Events.GetHashCode() : 0);
            hashCode = hashCode * 397 ^ (Objects != null ? Objects.GetHashCode() : 0);

            return hashCode;
        }
    }
}
