namespace TelreRex.Client.SDK;

/// <summary>
/// One detector of an analyser: its module and its settings (the lines and zones it watches).
/// </summary>
public class AnalyticsDetectorSettings
{
    public AnalyticsModule Module { get; init; }

    public IDetectorSettings DetectorSettings { get; init; }
}
