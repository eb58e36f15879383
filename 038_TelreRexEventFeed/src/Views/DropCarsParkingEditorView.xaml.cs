/*
 * Adds one bindable OpacityBackground value to a partial control whose constructor only loads its
 * markup.
 */
using System.Windows;

namespace TelreRex.EventFeed.Views;

public partial class DropCarsParkingEditorView
{
    /// <summary>
    /// Defaults to 0.75, the same default that DialogView uses.
    /// </summary>
    public static readonly DependencyProperty OpacityBackgroundProperty =
        DependencyProperty.Register(nameof(OpacityBackground), typeof(double), typeof(DropCarsParkingEditorView),
            new PropertyMetadata(0.75));

    public DropCarsParkingEditorView()
    {
        InitializeComponent();
    }

    public double OpacityBackground
    {
        get => (double)GetValue(OpacityBackgroundProperty);
        set => SetValue(OpacityBackgroundProperty, value);
    }
}
