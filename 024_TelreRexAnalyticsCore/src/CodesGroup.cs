using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// A named group that alarm conditions refer to. Groups are the same group when their ids are.
    /// </summary>
    public class CodesGroup : IEquatable<CodesGroup>
    {
        public Guid Id { get; }
        public string Name { get; }
        public string Description { get; }

        public CodesGroup(Guid id, string name, string description)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Value cannot be null or empty.", nameof(name));
            Id = id;
            Name = name;
            Description = description;
        }

        public bool Equals(CodesGroup other) => other is not null && Id == other.Id;

        public override bool Equals(object obj) => obj is CodesGroup other && Equals(other);

        public override int GetHashCode() => Id.GetHashCode();
    }
}
