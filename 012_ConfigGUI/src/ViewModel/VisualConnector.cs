using System.Windows.Media.Imaging;
using ConfigGUI.Model.Video;
using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Play.Video;
using TelreRex.Play.Rendering;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The player's picture: the controllers put each frame, its size and time and the connection
/// state here, and the view shows them with the detectors' drawables over the frame.
/// </summary>
public sealed class VisualConnector : NotifyObject, IVisualConnector
{
    private BitmapSource? _mainImage;
    private ConnectionStatus _mainStatus = new(ConnectionStatusType.Connecting, string.Empty);
    private int _mainFrameHeight;
    private int _mainFrameWidth;
    private DateTime _mainTimestamp;
    private int _fps;
    private DateTime _lastSecond;
    private int _framesInSecond;

    public VisualConnector(CompositeDrawable drawables)
    {
        Drawables = drawables;
    }

    public event EventHandler? RenderParamsChanged;

    public BitmapSource? MainImage
    {
        get => _mainImage;
        set => RaisePropertyChanged(ref _mainImage, value);
    }

    public ConnectionStatus MainStatus
    {
        get => _mainStatus;
        private set => RaisePropertyChanged(ref _mainStatus, value);
    }

    public ConnectionStatus WebSocketStatus { get; private set; } = new(ConnectionStatusType.WebSocketClosed, string.Empty);

    public int MainFrameHeight
    {
        get => _mainFrameHeight;
        set => RaisePropertyChanged(ref _mainFrameHeight, value);
    }

    public int MainFrameWidth
    {
        get => _mainFrameWidth;
        set => RaisePropertyChanged(ref _mainFrameWidth, value);
    }

    public DateTime MainTimestamp
    {
        get => _mainTimestamp;
        set => RaisePropertyChanged(ref _mainTimestamp, value);
    }

    public int Fps
    {
        get => _fps;
        set => RaisePropertyChanged(ref _fps, value);
    }

    public CompositeDrawable Drawables { get; }

    public bool OptimizePerformance => false;

    public bool IsUsingDeeperColor => false;

    public bool IsSubstreamDesired => false;

    public bool IsKeyFramesDesired => false;

    public FrameRateMode FrameRateMode => AllFramesMode.Mode;

    public System.Drawing.Size DesiredFrameSize => new(MainFrameWidth, MainFrameHeight);

    public RotationMode RotationMode => default;

    /// <summary>
    /// Frames counted within one second of their timestamps give Fps.
    /// </summary>
    public void UpdateTimeProperties(DateTime nextFrameTimestamp)
    {
        if (nextFrameTimestamp - _lastSecond >= TimeSpan.FromSeconds(1) || nextFrameTimestamp < _lastSecond)
        {
            Fps = _framesInSecond;
            _framesInSecond = 0;
            _lastSecond = nextFrameTimestamp;
        }

        _framesInSecond++;
        MainTimestamp = nextFrameTimestamp;
    }

    public void StopMainVideo()
    {
        MainImage = null;
        Fps = 0;
    }

    public void ChangeStatus(ConnectionStatusType status, string message)
    {
        var connectionStatus = new ConnectionStatus(status, message);
        if (status is ConnectionStatusType.WebSocketOpen or ConnectionStatusType.WebSocketClosed or ConnectionStatusType.WebSocketAborted)
        {
            WebSocketStatus = connectionStatus;
            OnPropertyChanged(nameof(WebSocketStatus));
        }
        else
        {
            MainStatus = connectionStatus;
        }
    }

    public void BeforeRender(System.Drawing.Size frameSize)
    {
        MainFrameWidth = frameSize.Width;
        MainFrameHeight = frameSize.Height;
    }

    public void Update(FrameRenderingData<BitmapSource> data)
    {
        MainImage = data.Image;
        UpdateTimeProperties(data.FrameTimestamp);
        Drawables.Invalidate();
    }

    public void CheckFrameIsActualFor(DateTime position)
    {
    }
}
