// Stand-in for MaterialDesignThemes (not served here): a plain panel whose background follows its Mode.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf;

public class ColorZone : ContentControl
{
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
        nameof(Mode), typeof(ColorZoneMode), typeof(ColorZone), new PropertyMetadata(ColorZoneMode.Standard));

    static ColorZone()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorZone), new FrameworkPropertyMetadata(typeof(ColorZone)));
    }

    public ColorZoneMode Mode
    {
        get => (ColorZoneMode)GetValue(ModeProperty);
        set => SetValue(ModeProperty, value);
    }
}
