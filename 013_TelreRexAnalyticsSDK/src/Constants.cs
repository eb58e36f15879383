/*
 * Holds one shared thirty-second duration as a read-only static TimeSpan.
 */
using System;

namespace TelreRex.Analytics.SDK
{
    public static class Constants
    {
        public static readonly TimeSpan AverageInitializationTime = TimeSpan.FromSeconds(30);
    }
}
