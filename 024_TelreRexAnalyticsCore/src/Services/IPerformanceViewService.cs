using TelreRex.Analytics.Core.Types;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Tells whether the machine keeps up with its load.
/// </summary>
public interface IPerformanceViewService
{
    PerformanceStatus GetStatus();
}
