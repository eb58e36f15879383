/*
 * Settings for watching a polygon zone over time. They hold a start delay and a work period, face
 * and human checks that can be switched on, each with its own size bounds, and a start object with
 * its own control time and size bounds. Every size property stores what CheckMinMaxSizeFFitting
 * returns for the assigned value, so defaults and later values go through the same check.
 */
using System;
using System.Drawing;

namespace TelreRex.Analytics.SDK;

public class ZoneControlDetectorSettings : DetectorSettings
{
    private SizeF _minFaceSize;
    private SizeF _maxFaceSize;
    private SizeF _minHumanSize;
    private SizeF _maxHumanSize;
    private SizeF _minStartSize;
    private SizeF _maxStartSize;

    public Polygon Zone { get; set; }

    public TimeSpan StartTime { get; set; }

    public TimeSpan WorkTime { get; set; }

    public bool ControlFace { get; set; }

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

    public bool ControlHuman { get; set; }

    public SizeF MinHumanSize
    {
        get => _minHumanSize;
        set => _minHumanSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxHumanSize
    {
        get => _maxHumanSize;
        set => _maxHumanSize = CheckMinMaxSizeFFitting(value);
    }

    public StartObject StartObject { get; set; }

    public TimeSpan StartControlTime { get; set; }

    public SizeF MinStartSize
    {
        get => _minStartSize;
        set => _minStartSize = CheckMinMaxSizeFFitting(value);
    }

    public SizeF MaxStartSize
    {
        get => _maxStartSize;
        set => _maxStartSize = CheckMinMaxSizeFFitting(value);
    }

    public ZoneControlDetectorSettings()
    {
        // Zone starts as a new polygon with an empty point array rather than null, so Zone.Points
        // is never null after construction.
        Zone = new Polygon()
        {
            Points = Array.Empty<PointF>()
        };
        // The defaults are a 30-second start time and a 300-second (five-minute) work time.
        StartTime = TimeSpan.FromSeconds(30.0);
        WorkTime = TimeSpan.FromSeconds(300.0);
        // Face checking is on and human checking is off by default. The human bounds are taller
        // than they are wide, going from 0.08 by 0.2 up to 0.12 by 0.8.
        ControlFace = true;
        MinFaceSize = new SizeF(0.05f, 0.05f);
        MaxFaceSize = new SizeF(0.12f, 0.12f);
        ControlHuman = false;
        MinHumanSize = new SizeF(0.08f, 0.2f);
        MaxHumanSize = new SizeF(0.12f, 0.8f);
        // The start object part defaults to StartObject.Default, with zero control time and zero
        // width and height for both size bounds.
        StartObject = StartObject.Default;
        StartControlTime = TimeSpan.FromSeconds(0.0);
        MinStartSize = new SizeF(0f, 0f);
        MaxStartSize = new SizeF(0f, 0f);
    }
}
