namespace TelreRex.Analytics.SDK;

/// <summary>
/// Loud sound detector: the engine and sensitivity of every detector, and the loudness (0 to 1)
/// above which a sound is loud.
/// </summary>
public class LoudSoundDetectorSettings : DetectorSettings
{
    public float Level { get; set; } = .5F;
}
