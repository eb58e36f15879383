/*
 * Smoking control settings that hold face size bounds and switches for which cues to use. Each
 * size setter stores whatever CheckMinMaxSizeFFitting returns for the assigned value, not the raw
 * value.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class SmokingControlDetectorSettings : DetectorSettings
{
    private SizeF _minFaceSize;
    private SizeF _maxFaceSize;

    public SizeF MinFaceSize
    {
        get => _minFaceSize;
        set => _minFaceSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxFaceSize
    {
        get => _maxFaceSize;
        set => _maxFaceSize = CheckMinMaxSizeFFitting(value);
    }

    public bool UseFaces { get; set; }

    public bool UseProfiles { get; set; }

    public bool UseHands { get; set; }

    public SmokingControlDetectorSettings()
    {
        // The defaults are assigned through the properties, not the fields, so they pass through
        // the same check as later assignments.
        MinFaceSize = new SizeF(0.05f, 0.05f);
        MaxFaceSize = new SizeF(0.12f, 0.12f);
        // Only faces are used by default; profiles and hands start off.
        UseFaces = true;
        UseProfiles = false;
        UseHands = false;
    }
}
