/*
 * Keeps a concurrent map of marker replacements and resolves a marker by following its chain of
 * replacements to the last link. Adding a replacement raises AddedMarker with the resolved marker
 * of the source key. Markers lists the distinct resolved ends of all keys.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Analytics.Core
{
    public class ChannelMarkerService : IChannelMarkerService
    {
        readonly ConcurrentDictionary<string, string> _replacements = new ConcurrentDictionary<string, string>();

        public bool TryAddReplacement(string from, string to)
        {
            if (string.IsNullOrEmpty(from)) return false;
            if (string.IsNullOrEmpty(to)) return false;
            // A self-mapping adds nothing to a chain; an existing mapping for from is overwritten.
            if (to == from) return false;
            _replacements.AddOrUpdate(from, to, (key, value) => to);
            AddedMarker?.Invoke(this, GetMarker(from).AsString());
            return true;
        }

        public event System.EventHandler<string> AddedMarker;

        public IReadOnlyCollection<ChannelMarker> Markers => _replacements.Keys.Select(GetMarker).Distinct().ToArray();

        public ChannelMarker GetMarker(string marker)
        {
            var step = 0;
            var current = marker;
            // At most 101 hops are followed, so a cycle still ends the walk: with A→B and B→A,
            // starting at A stops at B after the 101st hop.
            do
            {
                if (!_replacements.TryGetValue(current, out var next)) break;
                current = next;
                ++step;
            } while (step <= 100);
            return ChannelMarker.Detect(current);
        }

        public IReadOnlyDictionary<string, string> GetAllReplacements()
        {
            return _replacements.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
