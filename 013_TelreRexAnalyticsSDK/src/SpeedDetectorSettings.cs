/*
 * Speed detection settings. They hold object size bounds, optional minimum and maximum speed
 * limits, an optional direction check described by two points, and the object classes to consider.
 * Both size setters store the result of CheckMinMaxSizeFFitting. The class also implements
 * INeurotrackedDetectorSettings.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class SpeedDetectorSettings : DetectorSettings, INeurotrackedDetectorSettings
{
    private SizeF _minObjectSize;
    private SizeF _maxObjectSize;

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

    public bool DetectMinSpeed { get; set; }

    public bool DetectMaxSpeed { get; set; }

    public float MinSpeed { get; set; }

    public float MaxSpeed { get; set; }

    public bool DetectDirection { get; set; }

    public PointF CenterPoint { get; set; }

    public PointF WrongDirection { get; set; }

    public ObjectClassType Classes { get; set; }

    public SpeedDetectorSettings()
    {
        MinObjectSize = new SizeF(0.05f, 0.05f);
        MaxObjectSize = new SizeF(0.2f, 0.2f);
        // Only the maximum-speed check is on by default, with a limit of 5. DetectMinSpeed and
        // MinSpeed keep false and zero, and Classes keeps its enum's zero value.
        DetectMaxSpeed = true;
        MaxSpeed = 5f;
        DetectDirection = false;
        // Both direction points start at PointF.Empty, which is (0, 0), while DetectDirection is
        // false.
        CenterPoint = PointF.Empty;
        WrongDirection = PointF.Empty;
    }
}
