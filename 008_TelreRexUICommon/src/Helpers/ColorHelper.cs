using System.Windows.Media;

namespace TelreRex.UICommon.Helpers;

/// <summary>
/// Colours stored as ARGB numbers (0xAARRGGBB) and the foreground that reads best on a colour.
/// </summary>
public static class ColorHelper
{
    /// <summary>
    /// The colour of a new item (opaque grey).
    /// </summary>
    public const uint DefaultColor = 0xFF9E9E9E;

    /// <summary>
    /// The colours a user may give a channel's icon; the first, no colour, is the default.
    /// </summary>
    public static IReadOnlyList<SolidColorBrush> Colors { get; } = new[]
    {
        Brushes.Transparent, Brushes.Red, Brushes.Orange, Brushes.Yellow, Brushes.LimeGreen, Brushes.DeepSkyBlue, Brushes.Blue, Brushes.Violet,
    };

    public static System.Drawing.Color DrawingColor(this Color color)
        => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);

    public static SolidColorBrush SolidColorBrush(this System.Drawing.Color color)
        => new(Color.FromArgb(color.A, color.R, color.G, color.B));

    public static Color UIntToColor(this uint color)
        => Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);

    /// <summary>
    /// A brush of the colour, or null for no colour.
    /// </summary>
    public static SolidColorBrush? SolidColorBrush(this uint? color)
        => color.HasValue ? new SolidColorBrush(color.Value.UIntToColor()) : null;

    /// <summary>
    /// The lightness of the colour, from 0 (black) to 1 (white): the mean of its strongest and
    /// weakest channel.
    /// </summary>
    public static float GetBrightness(this Color color)
    {
        var max = Math.Max(color.R, Math.Max(color.G, color.B));
        var min = Math.Min(color.R, Math.Min(color.G, color.B));
        return (max + min) / (2f * 255);
    }

    /// <summary>
    /// Black on light colours, white on dark ones.
    /// </summary>
    public static SolidColorBrush GetIdealBrush(float brightness)
        => brightness > 0.5f ? Brushes.Black : Brushes.White;
}
