/*
 * Gives servers keyed by AnalyticsServerId their own description type with no extra fields.
 * Equality, hashing and member printing all defer to the base implementation. Because
 * EqualityContract is overridden and the base checks include it, an instance never equals a
 * base-typed description that holds the same id, address and name.
 */
using System.Text;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Аналитический сервер
    /// </summary>
    public sealed class AnalyticsServerDescription : ServerDescription<AnalyticsServerId>, IEquatable<AnalyticsServerDescription>
    {
        public AnalyticsServerDescription(AnalyticsServerId Id, ServerAddress Address, string Name) : base(Id, Address, Name) { }

        /// <summary>
        /// Both the base Equals and GetHashCode read this, so both sides must be
        /// AnalyticsServerDescription to compare equal.
        /// </summary>
        protected override Type EqualityContract => typeof(AnalyticsServerDescription);

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(AnalyticsServerDescription));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
            => base.PrintMembers(builder);

        public static bool operator !=(AnalyticsServerDescription? left, AnalyticsServerDescription? right) => !(left == right);

        public static bool operator ==(AnalyticsServerDescription? left, AnalyticsServerDescription? right) => ReferenceEquals(left, right) || left is not null && left.Equals(right);

        public override int GetHashCode() => base.GetHashCode();

        public override bool Equals(object? obj) => Equals(obj as AnalyticsServerDescription);

        public sealed override bool Equals(ServerDescription<AnalyticsServerId>? other) => Equals(other as AnalyticsServerDescription);

        /// <summary>
        /// Calls the base implementation directly, because a virtual Equals call here would loop
        /// back into the sealed override above.
        /// </summary>
        public bool Equals(AnalyticsServerDescription? other) => other is not null && base.Equals(other);

        /// <summary>
        /// Returns the derived type, built by the private copy constructor, which chains to the
        /// base copy of the three fields.
        /// </summary>
        public override AnalyticsServerDescription Clone()
            => new(this);

        private AnalyticsServerDescription(AnalyticsServerDescription original) : base(original) { }

        public new void Deconstruct(out AnalyticsServerId Id, out ServerAddress Address, out string Name)
        {
            Id = this.Id;
            Address = this.Address;
            Name = this.Name;
        }
    }
}
