using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// Базовый класс для представления состояния трансформации видеокадра (Pan/Zoom, PTZ, и т.п.) <br/>
/// Содержит область просмотра в нормализованных координатах от 0 до 1.
/// </summary>
public abstract class ZoomPositionBase : NotifyObject, IZoomPosition
{
    /// <summary>
    /// Subclasses store different units here: fractions for pan/zoom, radians for PTZ and fisheye.
    /// </summary>
    private RectD _view;

    /// <summary>
    /// Область просмотра в нормализованных координатах от 0 до 1.
    /// </summary>
    public RectD View
    {
        get => _view;

        protected set
        {
            // IsFullView is read before and after the change so its notification fires only when
            // it flips.
            bool prevZoomed = IsFullView;

            if (SetProperty(ref _view, value) && prevZoomed != IsFullView)
            {
                OnPropertyChanged(nameof(IsFullView));
            }
        }
    }

    public virtual bool IsZoomSupported => true;

    public virtual bool IsVerticalPanSupported => true;

    protected double ZoomW => View.Width;

    protected double ZoomH => View.Height;

    protected double LocationX => View.X;

    protected double LocationY => View.Y;

    /// <summary>
    /// Uses an approximate comparison so rounding after repeated zooming still counts as default.
    /// </summary>
    public bool IsDefault => DefaultRect.AlmostEquals(View);

    protected abstract RectD DefaultRect { get; }

    public abstract bool IsSquareModeRequired { get; }

    public abstract bool IsFullView { get; }

    public abstract SizeD GetScaleFactor();

    public abstract void ZoomAt(double factor, double x, double y);

    public abstract void ZoomIn();

    public abstract void ZoomOut();

    public abstract void Move(double x, double y);
}
