/*
 * Holds plate-detector configuration on top of DetectorSettings: size ranges for plates and for
 * targets, a score threshold, class filters, and not-found and direction flags. The size and
 * threshold setters pass every value through the base-class checks before storing it, and the
 * constructor sets its defaults through those same setters.
 */
using System.Drawing;

namespace TelreRex.Analytics.SDK;
public class PlateDetectorSettings : DetectorSettings
{
    #region Base

    /// <summary>
    /// The size and threshold properties use a plain set, so they stay writable after construction,
    /// while the other properties are init-only.
    /// </summary>
    private SizeF _minPlateSize;
    public SizeF MinPlateSize
    {
        get => _minPlateSize;
        set => _minPlateSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }

    private SizeF _maxPlateSize;
    public SizeF MaxPlateSize
    {
        get => _maxPlateSize;
        set => _maxPlateSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }

    public PlateKind? Kinds { get; init; }
    public int Classifier { get; init; }

    private float _threshold;
    public float Threshold
    {
        get => _threshold;
        set => _threshold = DetectorSettings.CheckMinMaxFloatFitting(value);
    }

    public ObjectClassType Targets { get; init; }

    private SizeF _minTargetSize;
    public SizeF MinTargetSize
    {
        get => _minTargetSize;
        set => _minTargetSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }

    private SizeF _maxTargetSize;
    public SizeF MaxTargetSize
    {
        get => _maxTargetSize;
        set => _maxTargetSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }

    public bool DetectNotfound { get; init; }
    public TimeSpan NotfoundTime { get; init; }

    public bool DetectDirection { get; init; }

    /// <summary>
    /// Defaults: plates between 0.04 and 0.08 per side, targets between 0.2 and 0.4, threshold 0.5,
    /// with not-found and direction detection off.
    /// </summary>
    public PlateDetectorSettings()
    {
        MinPlateSize = new SizeF(0.04f, 0.04f);
        MaxPlateSize = new SizeF(0.08f, 0.08f);
        Kinds = PlateKind.RusOneline;
        Classifier = 0;
        Threshold = 0.5f;
        Targets = ObjectClassType.Unclassified;

        DetectNotfound = false;
        NotfoundTime = TimeSpan.FromSeconds(1);

        MinTargetSize = new(0.2f, 0.2f);
        MaxTargetSize = new(0.4f, 0.4f);

        DetectDirection = false;
    }

    #endregion
}
