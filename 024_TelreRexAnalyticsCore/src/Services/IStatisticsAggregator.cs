using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The latest server status and performance that the statistics service gathered.
/// </summary>
public interface IStatisticsAggregator
{
    ServerStatus ServerStatus { get; }

    PerformanceStatus PerformanceStatus { get; }
}
