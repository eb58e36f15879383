using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    public interface IChannelMarkerService
    {
        /// <summary>
        /// Looks up a marker by its string name.
        /// </summary>
        ChannelMarker GetMarker(string marker);

        /// <summary>
        /// Returns false when the replacement is not added.
        /// </summary>
        bool TryAddReplacement(string from, string to);

        IReadOnlyDictionary<string, string> GetAllReplacements();

        /// <summary>
        /// Raised with the marker that a replacement resolves to.
        /// </summary>
        event System.EventHandler<string> AddedMarker;

        /// <summary>
        /// The markers that the replaced channels resolve to.
        /// </summary>
        IReadOnlyCollection<ChannelMarker> Markers { get; }
    }
}
