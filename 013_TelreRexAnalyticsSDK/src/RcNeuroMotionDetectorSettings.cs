namespace TelreRex.Analytics.SDK;

/// <summary>
/// Neural motion detector of the RockChip processor: motion of the object classes set in Classes.
/// </summary>
public class RcNeuroMotionDetectorSettings : RcMotionDetectorSettings, INeurotrackedDetectorSettings
{
    public ObjectClassType Classes { get; set; }
}
