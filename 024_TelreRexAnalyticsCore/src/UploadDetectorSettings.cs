/*
 * Configures the upload detector on top of DetectorSettings with an object size range, a target
 * size range, a score threshold, class filters and not-found timing. Its size and threshold
 * setters pass each value through the base-class checks, and the constructor sets its defaults
 * through them.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core;

public class UploadDetectorSettings : DetectorSettings
{
    private SizeF _minSize;
    public SizeF MinSize
    {
        get => _minSize;
        set => _minSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }

    private SizeF _maxSize;
    public SizeF MaxSize
    {
        get => _maxSize;
        set => _maxSize = DetectorSettings.CheckMinMaxSizeFFitting(value);
    }


    /// <summary>
    /// Unlike the plate settings, Kinds here is a plain int that defaults to 0, not a nullable
    /// enum.
    /// </summary>
    public int Kinds { get; init; }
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
    /// <summary>
    /// This timing field is not in the plate settings; it defaults to one second.
    /// </summary>
    public TimeSpan ReactionTime { get; init; }

    public UploadDetectorSettings()
    {
        MinSize = new SizeF(0.04f, 0.04f);
        MaxSize = new SizeF(0.08f, 0.08f);
        Kinds = 0;
        Classifier = 0;
        Threshold = 0.5f;
        Targets = ObjectClassType.Unclassified;

        DetectNotfound = false;
        NotfoundTime = TimeSpan.FromSeconds(1);
        ReactionTime = TimeSpan.FromSeconds(1);

        MinTargetSize = new(0.2f, 0.2f);
        MaxTargetSize = new(0.4f, 0.4f);
    }
}
