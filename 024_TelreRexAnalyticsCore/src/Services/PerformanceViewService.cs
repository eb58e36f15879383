using System.Globalization;
using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Judges the machine by its load: the one-minute load average per processor below one is
/// Excellent, above is Warning; where the load can't be read, None.
/// </summary>
public sealed class PerformanceViewService : IPerformanceViewService
{
    private const string LoadAveragePath = "/proc/loadavg";

    public PerformanceStatus GetStatus()
    {
        if (!File.Exists(LoadAveragePath))
            return PerformanceStatus.None;
        var fields = File.ReadAllText(LoadAveragePath).Split(' ');
        if (!double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var load))
            return PerformanceStatus.None;
        return load / Environment.ProcessorCount < 1 ? PerformanceStatus.Excellent : PerformanceStatus.Warning;
    }
}
