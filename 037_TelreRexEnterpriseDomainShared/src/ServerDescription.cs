/*
 * Record-style base for server descriptions keyed by an IServerId type, holding an id, an address
 * and a name. Each derived type overrides EqualityContract, PrintMembers and Clone. The base
 * Equals and GetHashCode fold the contract type in, so descriptions of different derived types
 * never compare equal. Clone goes through the protected copy constructor, and derived copy
 * constructors chain to it.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Описание сервера
    /// </summary>
    public class ServerDescription<T> : IEquatable<ServerDescription<T>> where T : IServerId
    {
        /// <summary>
        /// Идентификатор сервера
        /// </summary>
        public T Id { get; init; }

        /// <summary>
        /// Адрес сервера
        /// </summary>
        public ServerAddress Address { get; init; }

        /// <summary>
        /// Имя сервера
        /// </summary>
        public string Name { get; init; }

        public ServerDescription(T Id, ServerAddress Address, string Name)
        {
            this.Id = Id;
            this.Address = Address;
            this.Name = Name;
        }

        protected virtual Type EqualityContract => typeof(ServerDescription<T>);

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            // nameof on a generic type drops the type argument, so this prints ServerDescription
            // followed by the members.
            builder.Append(nameof(ServerDescription<T>));
            builder.Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected virtual bool PrintMembers(StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException instead of overflowing the stack if
            // printing the members recurses too deeply.
            RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Id = ");
            builder.Append(Id);
            builder.Append(", Address = ");
            builder.Append(Address);
            builder.Append(", Name = ");
            builder.Append(Name);
            return true;
        }

        public static bool operator !=(ServerDescription<T>? left, ServerDescription<T>? right) => !(left == right);

        /// <summary>
        /// Checks references first, so two nulls are equal and a null left operand never reaches
        /// Equals.
        /// </summary>
        public static bool operator ==(ServerDescription<T>? left, ServerDescription<T>? right) => ReferenceEquals(left, right) || left is not null && left.Equals(right);

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by -1521134295 and adds the next member's
            // hash, in the order contract type, Id, Address, Name.
            return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<T>.Default.GetHashCode(Id)) * -1521134295 + EqualityComparer<ServerAddress>.Default.GetHashCode(Address)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
            => Equals(obj as ServerDescription<T>);

        /// <inheritdoc/>
        public virtual bool Equals(ServerDescription<T>? other)
            => other is not null && EqualityContract == other.EqualityContract && EqualityComparer<T>.Default.Equals(Id, other.Id) && EqualityComparer<ServerAddress>.Default.Equals(Address, other.Address) && EqualityComparer<string>.Default.Equals(Name, other.Name);

        /// <summary>
        /// Derived types override this to return their own type, built by their own copy
        /// constructor.
        /// </summary>
        public virtual ServerDescription<T> Clone()
            => new(this);

        protected ServerDescription(ServerDescription<T> original)
        {
            Id = original.Id;
            Address = original.Address;
            Name = original.Name;
        }

        public void Deconstruct(out T Id, out ServerAddress Address, out string Name)
        {
            Id = this.Id;
            Address = this.Address;
            Name = this.Name;
        }
    }
}
