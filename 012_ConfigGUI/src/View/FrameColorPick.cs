using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigGUI.ViewModel;

namespace ConfigGUI.View;

/// <summary>
/// Picks a colour row's colour from the channel editor's frame (EditChannel.FrameImage). Set
/// Command on the row's "Выбор цвета" toggle to the row's PickColorCommand: while the toggle is on,
/// a left click on the frame runs it with the colour of the displayed frame's pixel under the
/// mouse. A ColorViewModel row's CancelPickCommand is set to turn its toggle off, which ends the
/// pick.
/// </summary>
public static class FrameColorPick
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
        "Command", typeof(ICommand), typeof(FrameColorPick), new PropertyMetadata(null, OnCommandChanged));

    /// <summary>The toggle that is on; the others are disabled by the module meanwhile.</summary>
    private static ToggleButton? _picking;

    public static ICommand? GetCommand(DependencyObject element) => (ICommand?)element.GetValue(CommandProperty);

    public static void SetCommand(DependencyObject element, ICommand? value) => element.SetValue(CommandProperty, value);

    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ToggleButton toggle) return;
        if (e.OldValue == null)
        {
            toggle.Checked += (_, _) => _picking = toggle;
            toggle.Unchecked += (_, _) => { if (_picking == toggle) _picking = null; };
        }

        // Setting IsChecked runs no Command: the row's own command is run as a click off would.
        if (toggle.DataContext is ColorViewModel row)
            row.CancelPickCommand = new RelayCommand(() =>
            {
                if (toggle.IsChecked != true) return;
                toggle.IsChecked = false;
                row.CanColorPickChangedCommand.Execute(false);
            });
    }

    /// <summary>
    /// The frame's left click. The image is drawn over its whole render size, which its Stretch
    /// sets, so the point's share of that size is its share of the frame's pixels.
    /// </summary>
    public static void OnFrameClick(object sender, MouseButtonEventArgs e)
    {
        if (_picking is not { IsLoaded: true, IsChecked: true } toggle || GetCommand(toggle) is not { } command
            || sender is not Image { Source: BitmapSource frame } image || image.ActualWidth <= 0 || image.ActualHeight <= 0)
            return;

        var point = e.GetPosition(image);
        var x = Math.Clamp((int)(point.X / image.ActualWidth * frame.PixelWidth), 0, frame.PixelWidth - 1);
        var y = Math.Clamp((int)(point.Y / image.ActualHeight * frame.PixelHeight), 0, frame.PixelHeight - 1);
        var pixel = new byte[4];
        new FormatConvertedBitmap(new CroppedBitmap(frame, new Int32Rect(x, y, 1, 1)), PixelFormats.Bgra32, null, 0)
            .CopyPixels(pixel, 4, 0);
        command.Execute(Color.FromRgb(pixel[2], pixel[1], pixel[0]));
        e.Handled = true;
    }
}
