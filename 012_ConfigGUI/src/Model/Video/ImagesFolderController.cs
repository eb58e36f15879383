/*
 * Plays a folder of images as a looping live source for the view. The constructor opens the source
 * and sets an error status if the folder cannot be read or holds no frames. ProcessVideo starts a
 * background loop that queries frames and lets subclasses process depth. The loop converts the
 * raster to Bgr24 when needed and publishes it to the visual layer on the dispatcher thread. Pause
 * blocks the loop on a reset event, and the wait between frames is the frame interval minus
 * processing time. The audio and connection-failure events have empty accessors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.ViewModel;
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Types.RasterImage;
using TelreRex.Analytics.Sources;
using TelreRex.Play.Video;
using OpenCvSharp;
using DPixelFormat = System.Windows.Media.PixelFormat;
using DPixelFormats = System.Windows.Media.PixelFormats;
using DImage = System.Windows.Controls.Image;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;
using System.Windows.Threading;
using RasterType = TelreRex.Analytics.Core.RasterType;

#pragma warning disable CS0067

namespace ConfigGUI.Model.Video;

public class ImagesFolderController : RealtimeControllerBase
{
    /// <summary>
    /// Both axes use 96 DPI, so one image pixel maps to one WPF device-independent unit.
    /// </summary>
    private const double TargetDpi = 96;
    protected ImagesSource? ImageSource { get; }
    
    #region messages
    
    /// <summary>
    /// Empty accessors drop every subscriber, so these events never fire.
    /// </summary>
    public override event EventHandler<IAudioMessage>? NewAudioPacket { add { } remove { } }

    public override event EventHandler? ConnectionFailed { add { } remove { } }

    #endregion

    private readonly LibavImageConverter _yuvConverter;
    private readonly Dispatcher _dispatcher;
    private RasterImage? _rgb24ImageCache;

    /// <summary>
    /// Starts signalled to match _pause being false; the loop blocks on it only while paused.
    /// </summary>
    private readonly ManualResetEventSlim _pauseChangedEvent = new(true);
    private readonly CancellationTokenSource _lifetime = new();
    private Task _loop = Task.CompletedTask;

    /// <summary>
    /// Stays 0 until Dispose runs, then becomes 1; Interlocked.Exchange lets only the first Dispose
    /// call do the teardown.
    /// </summary>
    private int _disposed;
    private bool _pause;
    public override bool Pause
    {
        get => _pause;
        set
        {
            // Only an actual change touches the event, so setting the same value twice does
            // nothing.
            if (_pause != value)
            {
                _pause = value;
                if (value) _pauseChangedEvent.Reset();
                else _pauseChangedEvent.Set();
            }
        }
    }

    public ImagesFolderController([NotNull] Uri source, IVisualConnector visualLayer, Dispatcher dispatcher) : base(source, visualLayer)
    {
        _dispatcher = dispatcher;
        try
        {
            // Virtual call from the constructor: on failure ImageSource stays null, and
            // OutputRoutine returns at once.
            ImageSource = CreateImageSource(source);
        }
        catch (Exception je)
        {
            ChangeStatus(ConnectionStatusType.SourceNotSetup, $"Ошибка чтения папки: {je.Message}");
            return;
        }

        // An empty folder is reported as no signal, and ImageSource is cleared so the loop will
        // not run.
        if (ImageSource.FrameCount < 1)
        {
            ImageSource = null;
            ChangeStatus(ConnectionStatusType.NoVideoSignal,
                $"Папка не содержит изображений");
            
            return;
        }

        _yuvConverter = new LibavImageConverter();
    }

    /// <summary>
    /// The loop task is kept so Dispose can release resources after it ends.
    /// </summary>
    public override void ProcessVideo() => _loop = Task.Run(OutputRoutine);

    protected virtual Task<ProcessResult> ProcessDepth(RasterImage image)
    {
        return Task.FromResult(ProcessResult.Empty);
    }
    
    private async Task OutputRoutine()
    {
        if (ImageSource == null!) return;
        CancellationToken lifecycleToken = _lifetime.Token;
        try
        {
            while (!lifecycleToken.IsCancellationRequested)
            {
                if (Pause)
                {
                    // While paused, the loop waits here. Cancelling the lifetime makes Wait throw
                    // OperationCanceledException, which the catch below swallows. After resuming,
                    // the loop checks Pause again.
                    _pauseChangedEvent.Wait(lifecycleToken);
                    continue;
                }
                
                if (ImageSource.IsEnded)
                {
                    // Rewinding to Start at the end makes the folder play in an endless loop.
                    ImageSource.ChangePosition(ImageSource.Start);
                    continue;
                }
                
                VideoFrame? frame = ImageSource.QueryFrame();
                // A null frame is skipped and the next one is queried at once, with no delay.
                if (frame is null) continue;
                
                // Depth processing runs on the chosen raster before conversion, and its duration
                // is later subtracted from the delay.
                RasterImage? image = SelectRaster(frame);
                ProcessResult processResult = await ProcessDepth(image);
                // Bgr24 images are shown as they are. Other types are converted into the reused
                // _rgb24ImageCache, and a failed conversion skips the frame.
                RasterImage? rgb24 = image?.RasterType == RasterType.Bgr24 ? image : (_yuvConverter.TryConvert(image, image.Width, image.Height, out _rgb24ImageCache, RasterType.Bgr24) ? _rgb24ImageCache : null);
                if (rgb24 is null) continue;
                
                // Invoke is synchronous, so the loop does not move on and refill the cached raster
                // until the UI thread has built the bitmap from it.
                _dispatcher.Invoke(() =>
                {
                    _visualLayer.MainImage = BitmapSource.Create(rgb24.Width, rgb24.Height,
                        TargetDpi, TargetDpi, DPixelFormats.Bgr24, null,
                        rgb24.DataPtr, rgb24.Size0, rgb24.Stride0);
                    // The frame size comes from the selected image; the conversion was asked for
                    // the same width and height.
                    _visualLayer.MainFrameHeight = image!.Height;
                    _visualLayer.MainFrameWidth = image.Width;
                    _visualLayer.UpdateTimeProperties(frame.Timestamp);
                });
                
                int delay = GetDelay(processResult);
                await Task.Delay(delay, lifecycleToken);
                // The status switches to Ok after the first frame is shown, and only when it is
                // not already Ok.
                if (_visualLayer.MainStatus.Type != ConnectionStatusType.Ok) ChangeStatus(ConnectionStatusType.Ok, $"Подключено");
            }
        }
        catch (OperationCanceledException) { /* ignore */ }
        catch (Exception je)
        {
            // Any other error ends the loop for good, leaving the status at no signal.
            ChangeStatus(ConnectionStatusType.NoVideoSignal,
                $"Ошибка чтения папки: {je.Message}");
        }
        
    }

    /// <summary>
    /// Example: at 25 FPS the interval is 40 ms, so 12 ms of depth processing leaves a 28 ms delay.
    /// Processing longer than 40 ms gives 0 rather than a negative delay.
    /// </summary>
    private int GetDelay(ProcessResult processResult) => Math.Max((int)(1000 / ImageSource!.FPS) - (int)processResult.Duration.TotalMilliseconds, 0);
    
    /// <summary>
    /// The depth raster is used only when 3D display is on and the frame carries one; otherwise the
    /// normal raster is used.
    /// </summary>
    private RasterImage? SelectRaster(VideoFrame frame)
    {
        return DisplayDepth3d && frame.Depth != null! ? frame.Depth : frame.Raster;
    }

    /// <summary>
    /// Overrides run from the base constructor, before any subclass constructor body, so they must
    /// not depend on subclass state.
    /// </summary>
    protected virtual ImagesSource CreateImageSource(Uri source)
    {
        return new ImagesSource(new SourceSection { Uri = source.ToString() });
    }

    public override Task PlayVideoAsync(CancellationToken cancellationToken) =>
        Task.CompletedTask;

    public override void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0) return;
        
        // Cancelling first lets a paused or waiting loop exit; resources are released once it has ended.
        _lifetime.Cancel();
        // base.Dispose runs immediately and does not wait for this continuation.
        _loop.ContinueWith(_ =>
        {
            _lifetime.Dispose();
            _pauseChangedEvent.Dispose();
            ImageSource?.Dispose();
        });
        base.Dispose();
    }
}
