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
    }
}
