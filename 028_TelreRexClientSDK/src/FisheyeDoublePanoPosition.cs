/*
 * Holds a fisheye double-panorama view as a fixed angular window of 180 by 60 degrees, stored in
 * radians, where the azimuth in View.X is the only value that can change. Both constructors take
 * the size and the vertical offset from the default rectangle and keep only the incoming X,
 * wrapped into -π..π. Move turns that azimuth. The zoom methods do nothing, and the scale factor
 * stays 1.
 */
namespace TelreRex.Client.SDK;

using TelreRex.UICommon;

public sealed class FisheyeDoublePanoPosition : ZoomPositionBase
{
    // Только для стейта ZoomReset. Default :  FoV 180x60.
    private static readonly RectD DefaultRectStatic = new(
        0,
        Math.PI / 3, // 60°
        width: Math.PI, // 180°
        height: Math.PI / 3); // 60°

    public FisheyeDoublePanoPosition()
        : this(DefaultRectStatic)
    {
    }

    public FisheyeDoublePanoPosition(RectD rect)
    {
        double w = DefaultRect.Width; // В fisheye режиме размеры ViewBox не изменяются. 
        double h = DefaultRect.Height;
        // Only the azimuth comes from rect. For example, an X of 4 becomes 4 − 2π ≈ −2.28.
        double x = CoerceAzimuthalAngle(rect.X);
        double y = DefaultRect.Y;

        View = new RectD(x, y, w, h);
    }

    protected override RectD DefaultRect => DefaultRectStatic;

    public override bool IsSquareModeRequired { get; } = true;

    public override bool IsFullView { get; } = true;

    /// <summary>
    /// Has no initializer, so it reports false and overrides the base default of true.
    /// IsVerticalPanSupported below works the same way.
    /// </summary>
    public override bool IsZoomSupported { get; }

    public override bool IsVerticalPanSupported { get; }

    public override SizeD GetScaleFactor()
    {
        return new SizeD(1d, 1d);
    }

    public override void ZoomAt(double factor, double x, double y)
    {
    }

    public override void ZoomIn()
    {
    }

    public override void ZoomOut()
    {
    }

    /// <summary>
    /// Горизонтальное вращение.
    /// </summary>
    public override void Move(double x, double y)
    {
        // x is scaled by the current width, which is π here, so x = 0.5 turns the view by π/2. Y
        // and the size are carried over unchanged.
        double newLocationX = CoerceAzimuthalAngle(LocationX + x * ZoomW);
        View = new RectD(newLocationX, LocationY, ZoomW, ZoomH);
    }

    /// <summary>
    /// Горизонтальное вращение.
    /// </summary>
    private static double CoerceAzimuthalAngle(double newValue)
    {
        // Each loop shifts the value by one full turn until it lies in -π..π. For example, 3.5π
        // becomes 1.5π and then −0.5π. Values exactly at ±π are kept.
        while (newValue < -Math.PI)
        {
            newValue += 2.0 * Math.PI;
        }

        while (newValue > Math.PI)
        {
            newValue -= 2.0 * Math.PI;
        }

        return newValue;
    }
}
