namespace TelreRex.Configurator.ViewModels;

public static class SizeExtensions
{
    /// <summary>
    /// A WPF size in whole pixels, the fractions cut off.
    /// </summary>
    public static System.Drawing.Size ToDrawingSize(this System.Windows.Size size)
        => size.IsEmpty ? System.Drawing.Size.Empty : new System.Drawing.Size((int)size.Width, (int)size.Height);
}
