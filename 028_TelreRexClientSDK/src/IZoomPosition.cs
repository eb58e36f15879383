using System.ComponentModel;
using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// Zoom and pan state; changes are announced through PropertyChanged.
/// </summary>
public interface IZoomPosition : INotifyPropertyChanged
{
    bool IsFullView { get; }
    RectD View { get; }

    /// <summary>
    /// Scale per axis, which can differ when the video is stretched to the window.
    /// </summary>
    SizeD GetScaleFactor();

    void ZoomIn();
    void ZoomOut();
    /// <summary>
    /// factor scales the view around point (x, y).
    /// </summary>
    void ZoomAt(double factor, double x, double y);

    void Move(double x, double y);

    /// <summary>
    /// Sort of IsFullView; both true mean the view has not been zoomed or moved.
    /// </summary>
    bool IsDefault { get; }

    /// <summary>
    /// Отображать видео в режиме 1:1 (без растяжки)
    /// В этом режиме зучм ограничен.
    /// Если режим выключен, то при зуме видео будет растянуто по размеру окна
    /// </summary>
    bool IsSquareModeRequired { get; }

    /// <summary>
    /// Доступен ли зум у видеоплеера
    /// </summary>
    bool IsZoomSupported { get; }

    /// <summary>
    /// Разрешён ли сдвиг видеоплеера по вертикали
    /// </summary>
    bool IsVerticalPanSupported { get; }
}
