/*
 * Weapon detector settings that hold object size bounds, an integer Classifier and a threshold.
 * The size setters store the result of CheckMinMaxSizeFFitting and the threshold setter stores the
 * result of CheckMinMaxFloatFitting. This means every assignment, the defaults included, goes
 * through these checks.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class WeaponDetectorSettings : DetectorSettings
{
    private SizeF _minSize;
    private SizeF _maxSize;
    private float _threshold;

    public SizeF MinSize
    {
        get => _minSize;
        set => _minSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxSize
    {
        get => _maxSize;
        set => _maxSize = CheckMinMaxSizeFFitting(value);
    }

    public int Classifier { get; set; }

    public float Threshold
    {
        get => _threshold;
        set => _threshold = CheckMinMaxFloatFitting(value);
    }

    public WeaponDetectorSettings()
    {
        MinSize = new SizeF(0.05f, 0.05f);
        MaxSize = new SizeF(0.15f, 0.15f);
        Classifier = 0;
        // The default threshold is 0.5, and it passes through the float check like any other
        // value.
        Threshold = 0.5f;
    }
}
