/*
 * Version filtering: a VersionsList holds comma-separated ranges and matches a version that falls
 * in any of them. InRange checks a version against a single range with inclusive bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelreRex.IPCamsDesc
{
    public class VersionsList
    {
        private readonly IEnumerable<VersionsRange> ranges;

        private VersionsList(IEnumerable<VersionsRange> ranges)
        {
            this.ranges = ranges;
        }

        public bool Contains(DominationVersion version)
        {
            return ranges.Any(range => range.Contains(version));
        }

        public override string ToString()
        {
            if (!ranges.Any())
                return "*";
            StringBuilder builder
                = ranges.Aggregate(new StringBuilder(), (builder, range) => builder.Append(range.ToString()).Append(", "));
            
            // Drops the trailing separator, e.g. "a, b, " becomes "a, b".
            if (builder.Length > 2)
                builder.Remove(builder.Length - 2, 2);

            return builder.ToString();
        }

        public static VersionsList Parse(string s)
        {
            // The ranges are parsed lazily, each time they are enumerated, so a bad item throws
            // from Contains or ToString rather than from Parse.
            return new VersionsList(s.Split(',')
                .Select(item => item.Trim())
                .Select(VersionsRange.Parse));
        }
    }

    static class VersionsHelper
    {
        public static bool InRange(this DominationVersion version, VersionsRange range)
        {
            // A null range accepts every version, and a null bound leaves that side open.
            if (range == null)
                return true;
            if (range.MinVersion != null && version < range.MinVersion)
                return false;
            return range.MaxVersion == null || version <= range.MaxVersion;
        }
    }
}
