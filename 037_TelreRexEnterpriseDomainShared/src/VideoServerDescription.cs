/*
 * Describes a video server, extending the generic server description with a secondary address.
 * That address takes part in equality, hashing, printing, cloning and deconstruction. Each
 * override calls the base version first and then adds the secondary address, so the three
 * inherited fields keep their base behaviour. The EqualityContract override still separates this
 * type from a plain base description.
 */
using System.Text;

namespace TelreRex.Enterprise.Domain.Shared
{
    /// <summary>
    /// Видеосервер
    /// </summary>
    public sealed class VideoServerDescription : ServerDescription<VideoServerId>, IEquatable<VideoServerDescription>
    {
        /// <summary>
        /// Резервный адрес сервера
        /// </summary>
        public ServerAddress SecondaryAddress { get; init; }

        public VideoServerDescription(VideoServerId Id, ServerAddress Address, ServerAddress SecondaryAddress, string Name)
            : base(Id, Address, Name)
            => this.SecondaryAddress = SecondaryAddress;

        protected override Type EqualityContract => typeof(VideoServerDescription);

        /// <inheritdoc/>
        public override string ToString()
        {
            StringBuilder builder = new();
            builder.Append(nameof(VideoServerDescription));
            builder.Append(" { ");
            // Produces text such as VideoServerDescription { Id = ..., Address = ..., Name = ...,
            // SecondaryAddress = ... }, with the secondary address last even though the
            // constructor takes it third.
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // Base PrintMembers always returns true, so the comma separator is always written
            // before the extra member.
            if (base.PrintMembers(builder))
                builder.Append(", ");
            builder.Append("SecondaryAddress = ");
            builder.Append(SecondaryAddress);
            return true;
        }

        public static bool operator !=(VideoServerDescription? left, VideoServerDescription? right) => !(left == right);

        public static bool operator ==(VideoServerDescription? left, VideoServerDescription? right) => ReferenceEquals(left, right) || left is not null && left.Equals(right);

        /// <inheritdoc/>
        public override int GetHashCode()
            => (base.GetHashCode() * -1521134295) + EqualityComparer<ServerAddress>.Default.GetHashCode(SecondaryAddress);

        /// <inheritdoc/>
        public override bool Equals(object? obj)
            => Equals(obj as VideoServerDescription);

        /// <inheritdoc/>
        public sealed override bool Equals(ServerDescription<VideoServerId>? other)
            => Equals(other as VideoServerDescription);

        /// <inheritdoc/>
        public bool Equals(VideoServerDescription? other)
            => other is not null && base.Equals(other) && EqualityComparer<ServerAddress>.Default.Equals(SecondaryAddress, other.SecondaryAddress);

        /// <summary>
        /// Uses the private copy constructor, which chains to the base copy and then copies
        /// SecondaryAddress.
        /// </summary>
        public override VideoServerDescription Clone()
            => new(this);

        private VideoServerDescription(VideoServerDescription original) : base(original)
            => SecondaryAddress = original.SecondaryAddress;

        /// <summary>
        /// This four-output overload sits beside the inherited three-output Deconstruct, which
        /// still yields only Id, Address and Name.
        /// </summary>
        public void Deconstruct(out VideoServerId Id, out ServerAddress Address, out ServerAddress SecondaryAddress, out string Name)
        {
            Id = this.Id;
            Address = this.Address;
            SecondaryAddress = this.SecondaryAddress;
            Name = this.Name;
        }
    }
}
