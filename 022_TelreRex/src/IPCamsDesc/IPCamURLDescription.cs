/*
 * Describes one candidate camera URL with a display text and an optional sound flag. Equality,
 * hashing and ordering use only Url, so two entries with the same Url but different descriptions
 * count as the same.
 */
using System;

namespace TelreRex.IPCamsDesc
{
    public class IPCamURLDescription : IComparable<IPCamURLDescription>
    {
        public static IPCamURLDescription Empty = new IPCamURLDescription(string.Empty);

        public string Url { get; }

        public string Description { get; }

        public bool? Sound { get; }

        public IPCamURLDescription(string url)
        {
            Url = url;
            // This short form shows the URL itself as its description and leaves Sound unset.
            Description = url ?? string.Empty;
        }

        public IPCamURLDescription(string url, string description, bool? sound)
        {
            Url = url;
            Description = description;
            Sound = sound;
        }

        public int CompareTo(IPCamURLDescription other)
        {
            // Uses ordinal comparison, in which a null Url sorts before any other value.
            return string.CompareOrdinal(Url, other.Url);
        }

        public override string ToString()
        {
            return Url;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) { return true; }
            if (obj.GetType() != this.GetType()) { return false; }
            return Equals((IPCamURLDescription)obj);
        }

        protected bool Equals(IPCamURLDescription other)
        {
            return string.Equals(Url, other.Url);
        }

        public override int GetHashCode()
        {
            // A null Url hashes to 0, which matches Equals treating two null Urls as equal.
            return Url?.GetHashCode() ?? 0;
        }
    }
}
