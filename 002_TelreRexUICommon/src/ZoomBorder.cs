using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelreRex.UICommon;

/// <summary>
/// Zooms and pans what it holds (the video with the figures drawn over it): while Ctrl is held it
/// is active, the wheel zooms around the pointer and dragging pans; editors inside bind to
/// IsActive to leave the mouse to it meanwhile.
/// </summary>
public class ZoomBorder : Border
{
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        nameof(IsActive), typeof(bool), typeof(ZoomBorder),
        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private readonly ScaleTransform _scale = new();
    private readonly TranslateTransform _translate = new();
    private Point? _panStart;

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public ZoomBorder()
    {
        ClipToBounds = true;
        Background = Brushes.Transparent;
    }

    public override UIElement Child
    {
        get => base.Child;
        set
        {
            if (value != null)
            {
                var group = new TransformGroup();
                group.Children.Add(_scale);
                group.Children.Add(_translate);
                value.RenderTransform = group;
            }

            base.Child = value;
        }
    }

    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
        IsActive = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
        if (_panStart is { } start && Child != null)
        {
            var position = e.GetPosition(this);
            _translate.X += position.X - start.X;
            _translate.Y += position.Y - start.Y;
            _panStart = position;
        }

        base.OnPreviewMouseMove(e);
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        if (IsActive && Child != null)
        {
            var position = e.GetPosition(Child);
            var factor = e.Delta > 0 ? 1.2 : 1 / 1.2;
            var scale = Math.Clamp(_scale.ScaleX * factor, 1, 10);
            var change = scale / _scale.ScaleX;
            _translate.X -= position.X * _scale.ScaleX * (change - 1);
            _translate.Y -= position.Y * _scale.ScaleY * (change - 1);
            _scale.ScaleX = _scale.ScaleY = scale;
            if (scale <= 1)
                _translate.X = _translate.Y = 0;
            e.Handled = true;
        }

        base.OnPreviewMouseWheel(e);
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        if (IsActive)
        {
            _panStart = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        base.OnPreviewMouseLeftButtonDown(e);
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        _panStart = null;
        ReleaseMouseCapture();
        base.OnPreviewMouseLeftButtonUp(e);
    }
}
