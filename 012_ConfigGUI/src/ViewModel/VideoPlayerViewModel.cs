using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Model.Data;
using ConfigGUI.Model.Video;
using ConfigGUI.ViewModel.EditChannelModules;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel;

/// <summary>
/// The channel editor's player. Initialize builds the controller that the source's scheme names
/// (the video server's live stream, a video file, an image folder, a 3D camera), VisualConnector shows its frames with the
/// channel's analysis zone over them, and the source editors restart it on each new source.
/// </summary>
public sealed class VideoPlayerViewModel : NotifyObject, IVideoControllerManager, IDebugModeController, IDisposable
{
    private readonly AnalyticsChannel _channel;
    private readonly ServerConnectManager _serverConnectManager;
    private readonly ServerData _serverData;
    private readonly Bearer? _bearer;
    private readonly Version _version;
    private readonly System.Windows.Threading.Dispatcher _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
    private readonly bool _isArm;
    private readonly ObservableCollection<IDrawable> _drawables = new();
    private RealtimeControllerBase? _videoRealtimeController;
    private bool _useSubstream;
    private bool _isPause = true;
    private bool _isPlaying;
    private bool _isDebugModeActive;
    private bool _noAccessToVideo;
    private bool _needToDisplayZone;
    private bool _isZoomActive;
    private bool? _is3DLayer;

    public VideoPlayerViewModel(AnalyticsChannel channel, ServerData serverData, ServerConnectManager serverConnectManager,
        Bearer? bearer, Version version, bool isArm)
    {
        _channel = channel;
        _serverConnectManager = serverConnectManager;
        _serverData = serverData;
        _bearer = bearer;
        _version = version;
        _isArm = isArm;
        VisualConnector = new VisualConnector(new CompositeDrawable(_drawables));
        VisualConnector.PropertyChanged += VisualConnector_PropertyChanged;
        ZoomActivateCommand = new CommandHandler(() => IsZoomActive = !IsZoomActive);
    }

    /// <summary>
    /// Raised when the source turns out to carry depth (a 3D camera behind the video server) or
    /// stops carrying it; the editor then rebuilds its 3D menus.
    /// </summary>
    public event Action<bool>? NotifyRequest3DLayer;

    public VisualConnector VisualConnector { get; }

    /// <summary>
    /// The size of the frames shown; the detector editors draw their figures at that size.
    /// </summary>
    public ImageSize ActualImageSize { get; } = new(0, 0);

    public ICommand ZoomActivateCommand { get; }

    public bool IsZoomActive
    {
        get => _isZoomActive;
        set => RaisePropertyChanged(ref _isZoomActive, value);
    }

    public RealtimeControllerBase? VideoRealtimeController
    {
        get => _videoRealtimeController;
        private set => RaisePropertyChanged(ref _videoRealtimeController, value);
    }

    /// <summary>
    /// True while the source being edited differs from the one saved on the server.
    /// </summary>
    public bool IsSourceChanged { get; set; }

    public bool IsDebugModeActive
    {
        get => _isDebugModeActive;
        set
        {
            if (!RaisePropertyChanged(ref _isDebugModeActive, value))
                return;
            if (value)
                StartDebugStream();
            else
            {
                StopPlayer();
                StartPlayer();
            }
        }
    }

    /// <summary>
    /// The analytics server's processed stream is what the debug mode shows; the player then
    /// leaves the source alone.
    /// </summary>
    public bool WebSocketStreamUse => IsDebugModeActive;

    /// <summary>
    /// Null while no controller plays; otherwise whether its stream is open.
    /// </summary>
    public bool? DominationVideoConnected => VideoRealtimeController?.IsOpen;

    public bool NoAccessToVideo
    {
        get => _noAccessToVideo;
        set => RaisePropertyChanged(ref _noAccessToVideo, value);
    }

    /// <summary>
    /// The first unpause after Initialize starts the controller's video.
    /// </summary>
    public bool IsPause
    {
        get => _isPause;
        set
        {
            if (!RaisePropertyChanged(ref _isPause, value) || VideoRealtimeController is not { } controller)
                return;
            if (!value && !_isPlaying)
            {
                _isPlaying = true;
                controller.ProcessVideo();
            }
            controller.Pause = value;
        }
    }

    /// <summary>
    /// A scheme without a controller here (the archive, RTSP, an
    /// external source) leaves the player empty.
    /// </summary>
    public void Initialize(Uri source)
    {
        StopPlayer();
        NoAccessToVideo = false;
        RealtimeControllerBase? controller = source.Scheme switch
        {
            "telrerex" => new TelreRexRealtimeController(source, VisualConnector, _serverConnectManager)
            {
                Notify3DState = TryUpdate3DState
            },
            "file" => new TelreRexFileController(source, VisualConnector),
            "images" => new ImagesFolderController(source, VisualConnector, _dispatcher),
            "images3d" => new Images3DFolderController(source, VisualConnector, _dispatcher, _isArm),
            "camera3d" => new Camera3DVideoController(source, VisualConnector, _dispatcher),
            _ => null,
        };
        if (controller != null)
            controller.UseSubstream = _useSubstream;
        VideoRealtimeController = controller;
    }

    public void SetSubStream(bool useSecondStream)
    {
        _useSubstream = useSecondStream;
        if (VideoRealtimeController != null)
            VideoRealtimeController.UseSubstream = useSecondStream;
    }

    public void TryUpdate3DState(bool state)
    {
        if (_is3DLayer == state)
            return;
        _is3DLayer = state;
        NotifyRequest3DLayer?.Invoke(state);
    }

    /// <summary>
    /// Plays the channel's saved source, if it has one.
    /// </summary>
    public void StartPlayer()
    {
        if (WebSocketStreamUse || !Uri.TryCreate(_channel.Source, UriKind.Absolute, out var source))
            return;
        Initialize(source);
        IsPause = false;
    }

    /// <summary>
    /// Plays the channel's processed stream from the analytics server; newer servers take the
    /// bearer token on the socket, older ones the server's login.
    /// </summary>
    private void StartDebugStream()
    {
        StopPlayer();
        var serverUri = new UriBuilder(Uri.UriSchemeHttp, _serverData.Host, (int)_serverData.Port).Uri;
        var reader = _bearer != null && _version.IsWebSocketByJwtSupported()
            ? new WebSocketReader(serverUri, _bearer)
            : new WebSocketReader(serverUri, new ServerUser(_serverData.Login, _serverData.Password));
        VideoRealtimeController = new AnalyticsWebSocketController(reader, _channel.Index, VisualConnector);
        IsPause = false;
    }

    public void StopPlayer()
    {
        _isPause = true;
        _isPlaying = false;
        var controller = VideoRealtimeController;
        if (controller == null)
            return;
        VideoRealtimeController = null;
        controller.Dispose();
        VisualConnector.StopMainVideo();
    }

    public Task<IReadOnlyList<IAutomationAction>> GetUserEventsAsync(CancellationToken cancellationToken) =>
        VideoRealtimeController?.GetUserEventsAsync(cancellationToken)
        ?? Task.FromResult<IReadOnlyList<IAutomationAction>>(Array.Empty<IAutomationAction>());

    /// <summary>
    /// The source editors report whether the chosen source is the saved one.
    /// </summary>
    public void SelectedChannelChangedCallback(bool isSavedSource) => IsSourceChanged = !isSavedSource;

    public void TrySetNeedToDisplayZone(bool needToDisplayZone) => _needToDisplayZone = needToDisplayZone;

    /// <summary>
    /// Shades the cells of the frame that the channel's general settings leave out of the
    /// analysis, while a detector editor is open.
    /// </summary>
    public void SetAnalysisZone()
    {
        _drawables.Clear();
        var mask = _channel.Analytics?.General?.ProcessMask;
        if (_needToDisplayZone && mask != null)
            _drawables.Add(new ProcessMaskDrawable(mask));
        VisualConnector.Drawables.Invalidate();
    }

    public void Dispose()
    {
        StopPlayer();
        VisualConnector.PropertyChanged -= VisualConnector_PropertyChanged;
    }

    private void VisualConnector_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(VisualConnector.MainFrameWidth) or nameof(VisualConnector.MainFrameHeight))
        {
            ActualImageSize.Width = VisualConnector.MainFrameWidth;
            ActualImageSize.Height = VisualConnector.MainFrameHeight;
        }
    }

    /// <summary>
    /// The mask's first index runs across the frame and its second down it (as MaskUtils has it); a
    /// zero cell is not analysed.
    /// </summary>
    private sealed class ProcessMaskDrawable : IDrawable
    {
        private static readonly System.Windows.Media.Brush Shade = new SolidColorBrush(System.Windows.Media.Color.FromArgb(96, 0, 0, 0));
        private readonly byte[,] _mask;

        public ProcessMaskDrawable(byte[,] mask) => _mask = mask;

        public event EventHandler? ReDraw;

        public void Render(DrawingContext dc, SizeF size, DpiScale dpiScale)
        {
            int columns = _mask.GetLength(0), rows = _mask.GetLength(1);
            double cellWidth = size.Width / columns, cellHeight = size.Height / rows;
            for (var row = 0; row < rows; row++)
                for (var column = 0; column < columns; column++)
                    if (_mask[column, row] == 0)
                        dc.DrawRectangle(Shade, null, new Rect(column * cellWidth, row * cellHeight, cellWidth, cellHeight));
        }
    }
}
