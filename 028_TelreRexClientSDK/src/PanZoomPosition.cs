/*
 * Models a pan/zoom crop of a video frame in normalized 0..1 coordinates. Width and Height are the
 * visible share of the frame, clamped to 1/16..1. X and Y are not a corner: they are a pan ratio,
 * the left or top edge offset divided by the free space 1 − size, with 0.5 meaning centred. The
 * constructor, ZoomCore and Move all build a new View through the same clamps, so the window never
 * leaves the frame.
 */
using System;
using System.Linq;

using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// Класс для представления состояния трансформации видеокадра (Pan/Zoom) <br/>
/// Содержит область просмотра в нормализованных координатах от 0 до 1.
/// </summary>
public class PanZoomPosition : ZoomPositionBase
{
    private const double ZoomInterval = 16.0;

    /// <summary>
    /// Area = (1/16)x(1/16)
    /// </summary>
    private const double MinZoom = 1 / 16.0;

    private const double MaxZoom = 1.0;

    /// <summary>
    /// Multiplying the size by 10/11 shrinks the window by about 9% per ZoomIn. Before clamping,
    /// ZoomOut's 11/10 undoes it exactly.
    /// </summary>
    private const double ZoomInFactor = 10 / 11.0;

    private const double ZoomOutFactor = 11 / 10.0;

    private static readonly RectD DefaultRectStatic = new(0.5, 0.5, 1.0, 1.0);

    protected override RectD DefaultRect => DefaultRectStatic;

    /// <summary>
    /// Только для стейта ZoomReset (по умолчанию Point(0.5,0.5), Size(1,1)).
    /// </summary>
    public PanZoomPosition()
        : this(DefaultRectStatic)
    {
    }

    public PanZoomPosition(RectD value)
    {
        double x = CoerceX(value.X);
        double y = CoerceY(value.Y);

        double w = CoerceFieldOfView(value.Width);
        double h = CoerceFieldOfView(value.Height);

        View = new RectD(x, y, w, h);
    }

    public override bool IsSquareModeRequired { get; } = false;

    /// <summary>
    /// Because sizes are clamped to at most 1, this holds only when both axes are at their maximum
    /// size.
    /// </summary>
    public override bool IsFullView => ZoomW >= 1 && ZoomH >= 1;

    public override SizeD GetScaleFactor()
    {
        // A window width of 0.25 gives a horizontal scale of 4. The minimum size of 1/16 caps the
        // scale at 16.
        return new SizeD(1 / ZoomW, 1 / ZoomH);
    }

    public override void ZoomIn()
    {
        ZoomCore(zoomFactor: ZoomInFactor);
    }

    public override void ZoomOut()
    {
        ZoomCore(zoomFactor: ZoomOutFactor);
    }

    public override void ZoomAt(double factor, double x, double y)
    {
        // Очень маленькие factor при резком изменении размера окна в PlayerPanZoomBehavior vs PlayerView
        if (double.IsPositiveInfinity(factor))
        {
            // An infinite factor is replaced by one normal step before ZoomCore: positive infinity
            // becomes the zoom-in step and negative infinity the zoom-out step.
            factor = ZoomInFactor;
        }

        if (double.IsNegativeInfinity(factor))
        {
            factor = ZoomOutFactor;
        }

        ZoomCore(factor, x, y);
    }

    /// <summary>
    /// x and y are the anchor, given as offsets from the window centre in window-size units. The
    /// default of 0 keeps the centre fixed, which is what ZoomIn and ZoomOut use.
    /// </summary>
    private void ZoomCore(double zoomFactor, double x = 0, double y = 0)
    {
        double w = CoerceFieldOfView(ZoomW * zoomFactor);
        double h = CoerceFieldOfView(ZoomH * zoomFactor);

        double diffW = ZoomW - w;
        double diffH = ZoomH - h;

        // The new left edge is the old edge plus the size change times the anchor fraction 0.5 +
        // x, then turned back into a ratio. For example, from full view (W 1, X 0.5) zooming to
        // 0.5 about the centre gives (0 + 0.5·0.5)/0.5 = 0.5, while x = 0.5 gives (0 + 0.5·1)/0.5
        // = 1. At size 1 the ratio would divide by zero, so 0.5 is used instead.
        double locationX = (w < 1)
                               ? (LocationX * (1 - ZoomW) + diffW * (0.5 + x)) / (1 - w)
                               : 0.5;

        double locationY = (h < 1)
                               ? (LocationY * (1 - ZoomH) + diffH * (0.5 + y)) / (1 - h)
                               : 0.5;

        locationX = CoerceX(locationX);
        locationY = CoerceY(locationY);

        View = new RectD(locationX, locationY, w, h);
    }

    public override void Move(double x, double y)
    {
        // A move of x window widths changes the ratio by x·W/(1−W). For example, at W 0.5, x = 0.1
        // pans the ratio by 0.1. At full size there is nothing to pan, so the ratio stays 0.5.
        double locationX = ZoomW < 1 ? CoerceX(LocationX + x * (ZoomW / (1 - ZoomW))) : 0.5;
        double locationY = ZoomH < 1 ? CoerceY(LocationY + y * (ZoomH / (1 - ZoomH))) : 0.5;

        View = new RectD(locationX, locationY, ZoomW, ZoomH);
    }

    private static double CoerceFieldOfView(double newValue)
    {
        newValue = Math.Max(MinZoom, Math.Min(newValue, MaxZoom));
        return newValue;
    }

    private static double CoerceX(double newValue)
    {
        newValue = Math.Max(0, Math.Min(newValue, 1));
        return newValue;
    }

    private static double CoerceY(double newValue)
    {
        newValue = Math.Max(0, Math.Min(newValue, 1));
        return newValue;
    }
}
