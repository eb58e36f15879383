/*
 * Concurrent counters for used report operations, plus UsedFeatures, which groups the detector,
 * option and operation counters. Each AddOrUpdate call starts a new key at 1 or adds 1 to an
 * existing one.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Concurrent;

namespace TelreRex.Analytics.Core.Protection;

public class UsedOperationsDictionary : ConcurrentDictionary<AnalyticsReportOption, int>
{
    public UsedOperationsDictionary()
    {

    }
}


public class UsedFeatures
{
    public UsedDetectorsDictionary UsedDetectors { get; } = new();
    public UsedOptionsDictionary UsedOptions { get; } = new();
    public UsedOperationsDictionary UsedOperations { get; } = new();

    public void AddOrUpdateDetector(AnalyticsModule module)
    {
        // ConcurrentDictionary may run the update delegate more than once under contention, but
        // each call still raises the stored count by exactly one.
        UsedDetectors.AddOrUpdate(module, 1, (_, currValue) => currValue + 1);
    }

    public void AddOrUpdateOption(AnalyticsModuleOption option)
    {
        UsedOptions.AddOrUpdate(option, 1, (_, currValue) => currValue + 1);
    }

    public void AddOrUpdateOperation(AnalyticsReportOption operation)
    {
        UsedOperations.AddOrUpdate(operation, 1, (_, currValue) => currValue + 1);
    }
}
