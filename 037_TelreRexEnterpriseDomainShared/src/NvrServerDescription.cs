/*
 * Gives servers keyed by NvrServerId their own description type with no extra fields. Equality,
 * hashing and member printing all defer to the base implementation. The overridden
 * EqualityContract is folded into those base checks, so an instance never equals a base-typed
 * description holding the same id, address and name.
 */
using System.Text;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Архивный сервер
    /// </summary>
    public sealed class NvrServerDescription : ServerDescription<NvrServerId>, IEquatable<NvrServerDescription>
    {
        public NvrServerDescription(NvrServerId Id, ServerAddress Address, string Name) : base(Id, Address, Name) { }

        protected override Type EqualityContract => typeof(NvrServerDescription);

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(NvrServerDescription));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
            => base.PrintMembers(builder);

        public static bool operator !=(NvrServerDescription? left, NvrServerDescription? right) => !(left == right);

        public static bool operator ==(NvrServerDescription? left, NvrServerDescription? right) => ReferenceEquals(left, right) || left is not null && left.Equals(right);

        public override int GetHashCode() => base.GetHashCode();

        public override bool Equals(object? obj) => Equals(obj as NvrServerDescription);

        /// <summary>
        /// A base-typed argument casts to null here and compares unequal, while a matching type is
        /// routed to the typed Equals below.
        /// </summary>
        public sealed override bool Equals(ServerDescription<NvrServerId>? other) => Equals(other as NvrServerDescription);

        public bool Equals(NvrServerDescription? other) => other is not null && base.Equals(other);

        public override NvrServerDescription Clone()
            => new(this);

        private NvrServerDescription(NvrServerDescription original) : base(original) { }

        /// <summary>
        /// Hides the base Deconstruct, which has an identical signature, and yields the same three
        /// inherited values.
        /// </summary>
        public new void Deconstruct(out NvrServerId Id, out ServerAddress Address, out string Name)
        {
            Id = this.Id;
            Address = this.Address;
            Name = this.Name;
        }
    }
}
