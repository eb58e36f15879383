using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ConfigGUI.ViewModel.EditChannelModules.Module;

namespace ConfigGUI.Resources.Controls;

/// <summary>
/// The process zone painted over the video (the common settings' zone editor): the left button
/// adds the cells under the brush to the zone, the right button takes them out. While the
/// surrounding ZoomBorder zooms (IsZoomActive), the mouse does not paint.
/// </summary>
public class CellGrid : AnalysisZoneBase
{
    public static readonly DependencyProperty BrushSizeProperty = DependencyProperty.Register(
        nameof(BrushSize), typeof(BrushSize), typeof(CellGrid), new PropertyMetadata(BrushSize.ThreeCell));

    public static readonly DependencyProperty IsZoomActiveProperty = DependencyProperty.Register(
        nameof(IsZoomActive), typeof(bool), typeof(CellGrid), new PropertyMetadata(false));

    public BrushSize BrushSize
    {
        get => (BrushSize)GetValue(BrushSizeProperty);
        set => SetValue(BrushSizeProperty, value);
    }

    public bool IsZoomActive
    {
        get => (bool)GetValue(IsZoomActiveProperty);
        set => SetValue(IsZoomActiveProperty, value);
    }

    protected override Brush ZoneBrush => Brushes.Green;

    protected override Brush ZoneInverseBrush => Brushes.Transparent;

    protected override double MarginMask => 0.9;

    public CellGrid()
    {
        // A transparent background lets the whole surface take the mouse.
        Background = Brushes.Transparent;
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        if (Paint(e))
            CaptureMouse();
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        Paint(e);
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        ReleaseMouseCapture();
    }

    /// <summary>
    /// Sets the cells of the brush's square around the pointer: 1 with the left button, 0 with the
    /// right one.
    /// </summary>
    private bool Paint(MouseEventArgs e)
    {
        if (IsZoomActive || ZoneMask == null || ActualWidth <= 0 || ActualHeight <= 0)
            return false;

        byte value;
        if (e.LeftButton == MouseButtonState.Pressed)
            value = 1;
        else if (e.RightButton == MouseButtonState.Pressed)
            value = 0;
        else
            return false;

        var position = e.GetPosition(this);
        var column = (int)(position.X / ActualWidth * CellCount);
        var row = (int)(position.Y / ActualHeight * CellCount);
        var radius = BrushSize switch
        {
            BrushSize.OneCell => 0,
            BrushSize.ThreeCell => 1,
            _ => 2
        };

        for (var r = row - radius; r <= row + radius; r++)
        for (var c = column - radius; c <= column + radius; c++)
        {
            if (r >= 0 && r < CellCount && c >= 0 && c < CellCount)
                ZoneMask[r, c] = value;
        }

        InvalidateVisual();
        return true;
    }
}
