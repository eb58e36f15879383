using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The address of a channel in its text form: a local channel number ("3"), a video server
    /// channel ("nvid://inn/3") or a channel of this server with no video server ("nvaid://id/3").
    /// Two markers are equal when their text is.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(TextConverter))]
    public sealed class ChannelMarker : IEquatable<ChannelMarker>
    {
        /// <summary>
        /// A marker is stored as its text.
        /// </summary>
        public sealed class TextConverter : Newtonsoft.Json.JsonConverter<ChannelMarker>
        {
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, ChannelMarker value, Newtonsoft.Json.JsonSerializer serializer) =>
                writer.WriteValue(value?.AsString());

            public override ChannelMarker ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, ChannelMarker existingValue, bool hasExistingValue,
                Newtonsoft.Json.JsonSerializer serializer) => reader.Value is string text ? Detect(text) : null;
        }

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

        /// <summary>
        /// The channel number the marker ends with (3 for "3", "nvid://inn/3" and "nvaid://id/3").
        /// </summary>
        public int Number => int.Parse(_marker.Substring(_marker.LastIndexOf('/') + 1));

        public bool Equals(ChannelMarker other) => other is not null && string.Equals(_marker, other._marker, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is ChannelMarker other && Equals(other);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(_marker);

        public override string ToString() => _marker;

        public static bool operator ==(ChannelMarker left, ChannelMarker right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(ChannelMarker left, ChannelMarker right) => !(left == right);
    }
}
