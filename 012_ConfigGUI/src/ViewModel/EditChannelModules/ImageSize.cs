namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// The size at which the video frame is shown. The channel editor hands one instance to every
/// detector editor and updates it in place, so they redraw their figures on SizeChanged.
/// </summary>
public sealed class ImageSize
{
    private double _width;
    private double _height;

    public ImageSize(double width, double height)
    {
        _width = width;
        _height = height;
    }

    public event EventHandler? SizeChanged;

    public double Width
    {
        get => _width;
        set
        {
            if (_width.Equals(value))
                return;
            _width = value;
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public double Height
    {
        get => _height;
        set
        {
            if (_height.Equals(value))
                return;
            _height = value;
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
