/*
 * Concurrent map from analytics module to a usage count, incremented through UsedFeatures.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Concurrent;

namespace TelreRex.Analytics.Core.Protection;

public class UsedDetectorsDictionary : ConcurrentDictionary<AnalyticsModule, int>
{
    public UsedDetectorsDictionary()
    {

    }
}
