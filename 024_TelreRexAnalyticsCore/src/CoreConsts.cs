/*
 * Holds shared name strings and a thirty-second expected initialization time for the analytics
 * core.
 */
using System;

namespace TelreRex.Analytics.Core
{
    public static class CoreConsts
    {
        public const string Torlarex = "Torlarex";
        public const string Analytics = "Analytics";
        public const string VirtualTests = "VirtualTests";

        public static readonly TimeSpan AverageInitializationTime = TimeSpan.FromSeconds(30);
    }
}
