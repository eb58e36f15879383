namespace TelreRex.Analytics.Core.Types;

/// <summary>
/// Whether the machine keeps up with its load: None when that can't be told.
/// </summary>
public enum PerformanceStatus
{
    None,
    Excellent,
    Warning,
}
