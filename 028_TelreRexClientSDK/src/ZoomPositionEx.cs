using TelreRex.UICommon;

namespace TelreRex.Client.SDK;

/// <summary>
/// Extensions that turn a zoom state into a plain rectangle.
/// </summary>
public static class ZoomPositionEx
{
    /// <summary>
    /// Возвращает прямоугольную область просмотра (в диапазоне от 0 до 1) или исключение, если позиция равна null.
    /// </summary>
    /// <returns>ZoomRect</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static ZoomRect GetZoomRect(this IZoomPosition position)
    {
        // A null position throws rather than returning a full-frame rectangle.
        if (position == null)
        {
            throw new ArgumentNullException(nameof(position));
        }

        RectD view = position.View;
        // Copies the view values as they stand; for angle-based positions these are radians, not 0
        // to 1.
        return new ZoomRect(view.X, view.Y, view.Width, view.Height);
    }
}
