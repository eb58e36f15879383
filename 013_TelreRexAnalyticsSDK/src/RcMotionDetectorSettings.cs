namespace TelreRex.Analytics.SDK;

/// <summary>
/// Motion detector of the RockChip processor, with the options of the motion detector.
/// </summary>
public class RcMotionDetectorSettings : MotionDetectorSettings, IRockChipDetectorSettings
{
}
