using System.Drawing;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Motion detector settings; all sizes are fractions of the frame.
/// </summary>
public class MotionDetectorSettings : DetectorSettings
{
    private float _alarmLevel;
    private SizeF _minObjectSize;
    private SizeF _maxObjectSize;

    /// <summary>
    /// Процент площади кадра
    /// </summary>
    public float AlarmLevel
    {
        get => _alarmLevel;
        set => _alarmLevel = CheckMinMaxFloatFitting(value);
    }

    public SizeF MinObjectSize
    {
        get => _minObjectSize;
        set => _minObjectSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxObjectSize
    {
        get => _maxObjectSize;
        set => _maxObjectSize = CheckMinMaxSizeFFitting(value);
    }

    public MotionDetectorSettings()
    {
        AlarmLevel = 0.1f;
        MinObjectSize = new SizeF(0.05f, 0.05f);
        MaxObjectSize = new SizeF(0.5f, 0.5f);
    }
}
