/*
 * Converts colours both ways between WPF's System.Windows.Media.Color and System.Drawing.Color by
 * copying the alpha, red, green and blue channels; only the first method is an extension.
 */
using Color = System.Windows.Media.Color;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public static class ColorHelper
{
    public static System.Drawing.Color MediaToDrawingColor(this Color color)
    {
        return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    public static Color DrawingToMediaColor(System.Drawing.Color color)
    {
        return Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
