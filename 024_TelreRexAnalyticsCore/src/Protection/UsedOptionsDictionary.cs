/*
 * Concurrent map from module option to a usage count, incremented through UsedFeatures.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Concurrent;

namespace TelreRex.Analytics.Core.Protection;

public class UsedOptionsDictionary : ConcurrentDictionary<AnalyticsModuleOption, int>
{
    public UsedOptionsDictionary()
    {

    }
}
