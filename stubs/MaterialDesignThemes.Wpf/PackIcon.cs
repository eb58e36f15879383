// Stand-in for MaterialDesignThemes (not served here): an icon chosen by Kind, drawn as a plain
// outline (the original artwork is not reproduced).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public class PackIcon : Control
{
    // Outlines on a 24 by 24 canvas.
    private static readonly Dictionary<PackIconKind, string> Outlines = new()
    {
        [PackIconKind.Search] = "M10,4 A6,6 0 1 1 9.99,4 Z M14.5,14.5 L21,21",
        [PackIconKind.SecurityLock] = "M5,11 H19 V21 H5 Z M8,11 V7 A4,4 0 0 1 16,7 V11",
        [PackIconKind.Users] = "M9,5 A3,3 0 1 1 8.99,5 Z M3,20 A6,5 0 0 1 15,20 M17,6 A2.5,2.5 0 1 1 16.99,6 Z M16,14 A5,4 0 0 1 21,20",
    };

    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
        new PropertyMetadata(PackIconKind.Search, (d, e) => ((PackIcon)d).Data = Outlines[(PackIconKind)e.NewValue]));

    public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
        nameof(Data), typeof(string), typeof(PackIcon), new PropertyMetadata(Outlines[PackIconKind.Search]));

    static PackIcon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
    }

    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    /// <summary>
    /// The outline of the icon, as path data.
    /// </summary>
    public string Data
    {
        get => (string)GetValue(DataProperty);
        private set => SetValue(DataProperty, value);
    }
}
