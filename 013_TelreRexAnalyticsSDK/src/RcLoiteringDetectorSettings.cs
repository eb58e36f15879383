namespace TelreRex.Analytics.SDK;

/// <summary>
/// Loitering detector of the RockChip processor, with the options of the loitering detector.
/// </summary>
public class RcLoiteringDetectorSettings : LoiteringDetectorSettings, IRockChipDetectorSettings
{
}
