/*
 * Holds the event source type and the module names for an external event source, read from JSON
 * through Newtonsoft, with value equality that compares the module arrays element by element.
 */
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Types;
using Newtonsoft.Json;
using System.Threading.Channels;


namespace TelreRex.Analytics.Core.Configuration
{
    public record ExternalSourceSettings
    {
        public EventSourceType SourceType { get; }
        /// <summary>
        /// Modules are deserialised through a custom converter.
        /// </summary>
        [JsonProperty("Modules")]
        [JsonConverter(typeof(ExternalSourceEventsJsonConverter))]
        public string[] Modules { get; } = Array.Empty<string>();
        public ExternalSourceSettings(string[] modules, EventSourceType sourceType = EventSourceType.None)
        {
            Modules = modules;
            SourceType = sourceType;
        }

        /// <summary>
        /// Default record equality compares array references. This override compares the modules in
        /// order, so [a,b] and [b,a] differ.
        /// </summary>
        public virtual bool Equals(ExternalSourceSettings? other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Modules.AsSpan().SequenceEqual(other.Modules) && SourceType == other.SourceType;
        }

        /// <summary>
        /// Hashes the source type and then each module in order, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(SourceType);
            foreach (var module in Modules)
                hash.Add(module);
            return hash.ToHashCode();
        }
    }
}
