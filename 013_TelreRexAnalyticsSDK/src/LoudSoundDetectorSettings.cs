namespace TelreRex.Analytics.SDK;

/// <summary>
/// Loud sound detector: only the engine and sensitivity of every detector.
/// </summary>
public class LoudSoundDetectorSettings : DetectorSettings
{
}
