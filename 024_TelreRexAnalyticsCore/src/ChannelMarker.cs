using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The address of a channel in its text form: a local channel number ("3"), a video server
    /// channel ("nvid://inn/3") or a channel of this server with no video server ("nvaid://id/3").
    /// Two markers are equal when their text is.
    /// </summary>
    public sealed class ChannelMarker : IEquatable<ChannelMarker>
    {
        private readonly string _marker;

        private ChannelMarker(string marker)
        {
            _marker = marker;
        }

        public static ChannelMarker Detect(string marker)
        {
            if (string.IsNullOrEmpty(marker))
                throw new ArgumentException("Value cannot be null or empty.", nameof(marker));
            return new ChannelMarker(marker);
        }

        public string AsString() => _marker;

        public bool Equals(ChannelMarker other) => other is not null && string.Equals(_marker, other._marker, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is ChannelMarker other && Equals(other);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(_marker);

        public override string ToString() => _marker;

        public static bool operator ==(ChannelMarker left, ChannelMarker right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(ChannelMarker left, ChannelMarker right) => !(left == right);
    }
}
