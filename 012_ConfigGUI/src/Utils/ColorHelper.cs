using System.Windows.Media;

namespace ConfigGUI.Utils;

/// <summary>
/// The colours of car and person groups: the server keeps them as ARGB numbers, the lists show them
/// as brushes.
/// </summary>
public static class ColorHelper
{
    /// <summary>
    /// The colour of a new group (opaque grey).
    /// </summary>
    public const uint DefaultColor = 0xFF9E9E9E;

    public static Color UIntToColor(uint color)
        => Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);

    public static uint ColorToUInt(Color color)
        => ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;

    /// <summary>
    /// A frozen brush, so that it can be shared between threads.
    /// </summary>
    public static SolidColorBrush SolidColorBrush(uint color)
    {
        var brush = new SolidColorBrush(UIntToColor(color));
        brush.Freeze();
        return brush;
    }

    public static uint ConvertToInt(SolidColorBrush brush) => ColorToUInt(brush.Color);
}
