/*
 * Shows frames from a 3D camera on the visual layer and draws them itself, while PlayVideoAsync
 * returns at once. ProcessVideo starts a background producer that queries the camera and pushes
 * frames into a bounded channel. The producer in turn starts a consumer, which reads the channel,
 * picks the colour or depth raster, converts it to Bgr24 when needed and builds a WPF bitmap on
 * the dispatcher thread. Both loops stop when Dispose cancels the shared lifetime token. Both
 * loops check Pause, and connection problems and decode errors are reported through ChangeStatus.
 */
using ConfigGUI.ViewModel;
using JetBrains.Annotations;
using TelreRex;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Types.RasterImage;
using TelreRex.Analytics.Sources;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Extensions.Logging.Abstractions;
using TelreRex.Analytics.Sources.TelreRex;
using TelreRex.Codec;
using OpenCvSharp;
using Size = System.Windows.Size;
using RasterType = TelreRex.Analytics.Core.RasterType;

namespace ConfigGUI.Model.Video;

public class Camera3DVideoController : RealtimeControllerBase, I3DVideoController
{
    private readonly Camera3DSource _cameraSource;
    /// <summary>
    /// Set to 1 by the first Dispose call and swapped with Interlocked, so repeated calls do
    /// nothing.
    /// </summary>
    private int _disposed;
    private readonly System.Windows.Threading.Dispatcher _dispatcher;
    /// <summary>
    /// Receives the converted Bgr24 raster when the camera raster arrives in another format.
    /// </summary>
    private RasterImage? _rgb24ImageCache;
    private readonly CancellationTokenSource _lifetime = new();
    private readonly ManualResetEventSlim _pauseChangedEvent = new( true );

    /// <summary>
    /// Очередь с кадрами к отображению.
    /// </summary>
    private Channel<VideoFrame> Frames = System.Threading.Channels.Channel.CreateBounded<VideoFrame>( new BoundedChannelOptions( 100 )
    {
        AllowSynchronousContinuations = false,
        SingleReader = true,
        SingleWriter = false,
        FullMode = BoundedChannelFullMode.Wait
    } );

    private readonly LibavImageConverter _yuvConverter = new();
    /// <summary>
    /// At 96 DPI one raster pixel maps to one WPF device-independent unit, so the image keeps its
    /// pixel size.
    /// </summary>
    private const double TargetDpi = 96.0;
    
    public Camera3DVideoController( [NotNull] Uri source, IVisualConnector visualLayer, System.Windows.Threading.Dispatcher dispatcher ) :
        base( source, visualLayer )
    {
        // If building the camera source throws, the status shows the error and _cameraSource stays
        // null, so StartReadFramesFromCamera returns without reading.
        try
        {
            ChangeStatus( ConnectionStatusType.Connecting, "ПОДКЛЮЧЕНИЕ К 3D КАМЕРЕ" );
            _dispatcher = dispatcher;
            _cameraSource = new Camera3DSource( new SourceSection { Uri = source.ToString() } )
            {
                Logger = NullLogger.Instance
            };
                
            _cameraSource.ConnectionFailed += CameraSourceOnConnectionFailed;
        }
        catch ( Exception e )
        {
            ChangeStatus( ConnectionStatusType.SourceNotSetup, "Ошибка получения потока " + e.Message );
        }
    }

    private void CameraSourceOnConnectionFailed( object? sender, EventArgs e )
    {
        // Re-raises the failure with this controller as the sender, then switches the status to no
        // video signal.
        ConnectionFailed?.Invoke( this, EventArgs.Empty );
        ChangeStatus( ConnectionStatusType.NoVideoSignal, "Ошибка подключения к 3D камере" );
    }

    public override event EventHandler<IAudioMessage>? NewAudioPacket
    {
        // Subscriptions are ignored, and this controller never raises audio packets.
        add { }
        remove { }
    }

    public override event EventHandler? ConnectionFailed;
    public override void ProcessVideo() => Task.Run( StartReadFramesFromCamera );

    private async Task RunReadFrames( CancellationToken cancellationToken )
    {
        try
        {
            // The outer wait resumes when data arrives and returns false once the channel is
            // completed. Cancellation throws OperationCanceledException, which is caught below.
            while ( await Frames.Reader.WaitToReadAsync( cancellationToken ).ConfigureAwait( false ) )
                while ( Frames.Reader.TryRead( out var frame ) )
                {
                    // While paused, frames are read and dropped rather than kept for later.
                    if ( frame == null || Pause )
                        continue;

                    if ( _visualLayer.MainStatus.Type != ConnectionStatusType.Ok )
                        ChangeStatus( ConnectionStatusType.Ok, "OK" );

                    var image = SelectRaster( frame );
                    // Bgr24 rasters are shown directly. Other formats go through the libav
                    // converter, and a failed conversion skips the frame.
                    var rgb24 = image.RasterType == RasterType.Bgr24
                        ? image
                        : _yuvConverter.TryConvert( image, image.Width, image.Height, out _rgb24ImageCache,
                            RasterType.Bgr24, false )
                            ? _rgb24ImageCache
                            : null;

                    if (rgb24 is null)
                        continue;
                    
                    // Invoke blocks this reader until the UI thread has built the bitmap from the
                    // raster's buffer and updated size and time, so frames are shown one at a time
                    // and in order.
                    _dispatcher.Invoke( () =>
                    {
                        _visualLayer.MainImage = BitmapSource.Create( rgb24.Width, rgb24.Height, TargetDpi,
                            TargetDpi, System.Windows.Media.PixelFormats.Bgr24, null, rgb24.DataPtr,
                            rgb24.Size0, rgb24.Stride0 );
                        _visualLayer.MainFrameHeight = image.Height;
                        _visualLayer.MainFrameWidth = image.Width;
                        _visualLayer.UpdateTimeProperties( frame.Timestamp );
                    } );
                }
        }
        catch ( OperationCanceledException )
        {
            // корректная остановка потока
        }
        catch ( Exception ex )
        {
            // Any other error reports a decoding failure and ends this reader loop, while the
            // producer loop keeps running.
            ChangeStatus( ConnectionStatusType.NoVideoSignal, "Ошибка декодирования кадра: " + ex.Message );
        }
    }

    private RasterImage SelectRaster( VideoFrame frame )
    {
        // The depth raster is used only when depth display is on and the frame has one; otherwise
        // the colour raster is used.
        return DisplayDepth3d && frame.Depth != null ? frame.Depth : frame.Raster;
    }

    private void StartReadFramesFromCamera()
    {
        if ( _cameraSource == null )
            return;

        var token = _lifetime.Token;

        //Запуск второго цикла обработки кадров
        Task.Run( async () => { await RunReadFrames( token ); }, token ).ConfigureAwait( false );

        while ( !token.IsCancellationRequested )
        {
            if ( Pause )
            {
                // Waits on the pause event, or throws when the lifetime token is cancelled.
                _pauseChangedEvent.Wait( token );
                continue;
            }

            var frame = _cameraSource.QueryFrame();
            if ( frame == null )
                continue;

            // With FullMode Wait, TryWrite returns false once 100 frames are queued, so the frame
            // is dropped instead of blocking the camera loop.
            Frames.Writer.TryWrite( frame );
        }
    }

    public override Task PlayVideoAsync( CancellationToken cancellationToken ) => Task.CompletedTask;

    public override bool Pause { get; set; }

    public override void Dispose()
    {
        if ( Interlocked.Exchange( ref _disposed, 1 ) != 0 )
            return;

        // Cancelling first signals both loops to stop before the camera source is disposed.
        _lifetime.Cancel();
        _lifetime.Dispose();
        _cameraSource?.Dispose();
            
        base.Dispose();
    }
}
