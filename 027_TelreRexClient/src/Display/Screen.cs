using System.Windows;
using Forms = System.Windows.Forms;

namespace TelreRex.UICommon.Display;

/// <summary>
/// A monitor of the computer, its areas in the units that WPF places windows in (the pixels scaled
/// by the system's DPI).
/// </summary>
public sealed class Screen
{
    private Screen(Forms.Screen screen)
    {
        DeviceName = screen.DeviceName;
        Primary = screen.Primary;
        Bounds = ToWpf(screen.Bounds);
        WorkingArea = ToWpf(screen.WorkingArea);
    }

    public static Screen PrimaryScreen => new(Forms.Screen.PrimaryScreen!);

    public static IReadOnlyList<Screen> AllScreens => Forms.Screen.AllScreens.Select(s => new Screen(s)).ToArray();

    public string DeviceName { get; }

    public bool Primary { get; }

    public Rect Bounds { get; }

    public Rect WorkingArea { get; }

    private static Rect ToWpf(System.Drawing.Rectangle pixels)
    {
        var scale = SystemParameters.PrimaryScreenWidth / Forms.Screen.PrimaryScreen!.Bounds.Width;

        return new Rect(pixels.Left * scale, pixels.Top * scale, pixels.Width * scale, pixels.Height * scale);
    }
}
