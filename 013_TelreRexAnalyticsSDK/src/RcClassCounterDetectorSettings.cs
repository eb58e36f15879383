namespace TelreRex.Analytics.SDK;

/// <summary>
/// Object counter of the RockChip processor, with the options of the object counter.
/// </summary>
public class RcClassCounterDetectorSettings : ClassCounterDetectorSettings, IRockChipDetectorSettings
{
}
