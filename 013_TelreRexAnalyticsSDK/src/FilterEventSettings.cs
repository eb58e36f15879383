using System;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Channel filter event settings.
    /// </summary>
    public class FilterEventSettings : IEquatable<FilterEventSettings>
    {
        /// <summary>
        /// Event type.
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// Include picture of scene.
        /// </summary>
        public bool IncludeScenePicture { get; set; }

        /// <summary>
        /// Include picture of object.
        /// </summary>
        public bool IncludeObjectPicture { get; set; }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other"><see cref="FilterEventSettings"/>.</param>
        /// <returns>Result.</returns>
        public bool Equals(FilterEventSettings? other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // All three fields take part, so two settings for the same event that differ only in a
            // picture flag are distinct filters.
            return EventType == other.EventType &&
                IncludeScenePicture == other.IncludeScenePicture &&
                IncludeObjectPicture == other.IncludeObjectPicture;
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

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((FilterEventSettings)obj);
        }

        /// <summary>
        /// GetHashCode override.
        /// </summary>
        /// <returns>HashCode.</returns>
        public override int GetHashCode()
        {
            // Hashes the same three fields Equals compares. A true flag hashes as 1 and false as
            // 0. EventType 3 with both flags true gives 1191 ^ 1 = 1190, then 1190 * 397 ^ 1 =
            // 472431.
            var hashCode = (int)EventType;
            hashCode = hashCode * 397 ^ IncludeScenePicture.GetHashCode();
            hashCode = hashCode * 397 ^ IncludeObjectPicture.GetHashCode();

            return hashCode;
        }
    }
}
