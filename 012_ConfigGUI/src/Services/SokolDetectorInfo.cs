namespace TelreRex.Analytics.Core;

/// <summary>
/// A detector that a camera's CV API lists: its type and whether it is switched on.
/// </summary>
public sealed record SokolDetectorInfo(string Type, bool IsEnabled);
