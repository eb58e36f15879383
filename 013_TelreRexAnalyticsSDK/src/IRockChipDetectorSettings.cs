namespace TelreRex.Analytics.SDK;

/// <summary>
/// Marks the settings of the detectors that run on the RockChip processor.
/// </summary>
public interface IRockChipDetectorSettings
{
}
