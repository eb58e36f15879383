namespace TelreRex.Client.SDK;

using TelreRex.UICommon;

/// <summary>
/// Класс для представления состояния трансформации видеокадра, увеличенного PTZ (Pan/Zoom и ExtendedPTZ) <br/>
/// Содержит область просмотра в нормализованных координатах от 0 до 1.
/// </summary>
public class VirtualPtzPosition : ZoomPositionBase
{
    /// <summary>
    /// Each ZoomIn or ZoomOut changes the field of view by 2 percent.
    /// </summary>
    private const double ZoomFactor = 1.02;
    /// <summary>
    /// Unused here.
    /// </summary>
    private const double ZoomInterval = 450.0 / 50.0;
    private const double MinZoom = Math.PI / 18;      // 10°
    private const double MaxZoom = Math.PI / 2;       // 90°
    private const double DefaultFoV = Math.PI / 3;    // 60°

    /// <summary>
    /// Azimuth 0 with inclination pi/2 clamped to its allowed range, and a 60 by 60 degree field of view.
    /// </summary>
    private static readonly RectD DefaultRectStatic = new(0, CoerceInclination(Math.PI / 2, DefaultFoV), DefaultFoV, DefaultFoV);

    protected override RectD DefaultRect => DefaultRectStatic;

    /// <summary>
    /// Только для стейта ZoomReset. Default :  (Angle 0:90, FoV 60x60).
    /// </summary>
    public VirtualPtzPosition()
        : this(DefaultRectStatic)
    {
    }

    /// <summary>
    /// Значения `rect` приводятся к допустимому диапазону.
    /// </summary>
    public VirtualPtzPosition(RectD rect)
    {
        double w = CoerceFieldOfView(rect.Width);
        double h = CoerceFieldOfView(rect.Height);
        double x = CoerceAzimuthalAngle(rect.X);
        // Inclination is clamped after the height, because its limit depends on the height.
        double y = CoerceInclination(rect.Y, h);

        View = new RectD(x, y, w, h);
    }

    public override bool IsSquareModeRequired { get; } = true;

    public override bool IsFullView => ZoomW >= MaxZoom && ZoomH >= MaxZoom;

    public override SizeD GetScaleFactor()
    {
        // Pi divided by the field of view; the default 60 degrees gives a factor of 3.
        return new SizeD(Math.PI / ZoomW, Math.PI / ZoomH);
    }

    public override void ZoomAt(double factor, double x, double y)
    {
        // Очень маленькие factor при резком изменении размера окна в PlayerPanZoomBehavior vs PlayerView
        if (double.IsPositiveInfinity(factor))
        {
            // Uses the same step values as pan/zoom rather than ZoomFactor.
            factor = 10.0 / 11.0;
        }

        if (double.IsNegativeInfinity(factor))
        {
            factor = 11.0 / 10.0;
        }

        // x and y are ignored, so the view always zooms about its centre.
        ZoomCore(zoomFactor: factor);
    }

    public override void ZoomIn()
    {
        ZoomCore(zoomFactor: 1 / ZoomFactor);
    }

    public override void ZoomOut()
    {
        ZoomCore(zoomFactor: ZoomFactor);
    }

    private void ZoomCore(double zoomFactor)
    {
        double w = CoerceFieldOfView(ZoomW * zoomFactor);
        double h = CoerceFieldOfView(ZoomH * zoomFactor);

        double y = CoerceInclination(LocationY, h);

        View = new RectD(LocationX, y, w, h);
    }

    public override void Move(double x, double y)
    {
        double newLocationX = CoerceAzimuthalAngle(LocationX + x * ZoomW);
        // Subtracting y makes a positive vertical move lower the inclination.
        double newLocationY = CoerceInclination(LocationY - y * ZoomH, currentVerticalView: ZoomH);

        View = new RectD(newLocationX, newLocationY, ZoomW, ZoomH);
    }

    private static double CoerceFieldOfView(double newValue)
    {
        newValue = Math.Max(MinZoom, Math.Min(newValue, MaxZoom));
        return newValue;
    }

    private static double CoerceAzimuthalAngle(double newValue)
    {
        // Wraps the angle into -pi..pi. For example, 4 becomes 4 minus 2pi, about -2.28.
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

    private static double CoerceInclination(double newValue, double currentVerticalView)
    {
        // Keeps the view inside the half circle. For example, a height of pi/3 limits the
        // inclination to pi/3.
        double maxValue = (Math.PI - currentVerticalView) / 2;
        newValue = Math.Max(-maxValue, Math.Min(newValue, maxValue));
        // Negative inclination is never kept, so the lower bound is really 0.
        if (newValue < 0)
        {
            newValue = 0;
        }

        // The final range is 0 to pi/2.
        newValue = Math.Max(-Math.PI / 2, Math.Min(newValue, MaxZoom));

        return newValue;
    }
}
