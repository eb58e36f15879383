using System.Drawing;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Personal protection control: faces without a mask.
/// </summary>
public class PersonalControlDetectorSettings : DetectorSettings
{
    private SizeF _minFaceSize;
    private SizeF _maxFaceSize;

    public bool ControlFaceMask { get; set; } = true;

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

    public PersonalControlDetectorSettings()
    {
        MinFaceSize = new SizeF(0.05f, 0.05f);
        MaxFaceSize = new SizeF(0.12f, 0.12f);
    }
}
