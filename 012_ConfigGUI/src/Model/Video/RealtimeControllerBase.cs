/*
 * Shared base for realtime video controllers that feed a WPF visual layer. Derived classes push
 * colour and depth messages into a synchronizing queue with Enqueue. GetNextFrameAsync hands out
 * one message from each matched pair, and this object is passed as the frame source of the
 * realtime pipeline built in the visual-layer-only constructor. That constructor pairs a
 * clock-based synchronizer with a TimeCorrector reading the same queue, and adds a decoder service
 * whose callback overlays depth data on an optional 3D sample image. SetVirtualData3D and
 * ResetVirtualData3DAsync manage that sample and the action that DisplayDepth3d notifies.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ConfigGUI.ViewModel;
using JetBrains.Annotations;
using TelreRex;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Types.RasterImage;
using TelreRex.Analytics.Sources;
using TelreRex.Analytics.Sources.TelreRex;
using TelreRex.Codec.Decoder;
using TelreRex.Play;
using TelreRex.Play.Audio;
using TelreRex.Play.Libav;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;
using RasterType = TelreRex.Analytics.Core.Types.RasterImage.RasterType;

namespace ConfigGUI.Model.Video;

public abstract class RealtimeControllerBase : ITelreRexRealtimeController, IDisposable, IRawFrameSource, IAudioProvider
{
    protected readonly IVisualConnector _visualLayer;
    protected VideoPipeline<System.Windows.Media.Imaging.BitmapSource, Bgra> _pipeline;
    public bool IsOpen;
    private bool _displayDepth3d;
    private readonly OverlayDepthProcess _overlayDepthProcess;

    /// <inheritdoc />
    public abstract event EventHandler<IAudioMessage> NewAudioPacket;
		
    /// <inheritdoc />
    public event EventHandler<AvailabilityChangedEventArgs>? AvailabilityChanged;
    
    /// <inheritdoc />
    public abstract event EventHandler ConnectionFailed;
		
    /// <inheritdoc />
    bool IAudioProvider.IsRequestingAudio { get; set; }

    public DateTime LastVideoFrameTimestamp { get; set; }
    
    /// <summary>
    /// Синхронизатор воспроизведения.
    /// </summary>
    public IPlayStateProvider Synchronizer { get; set; }
    
    /// <summary>
    /// Использовать дополнительную track для просмотра как строка
    /// </summary>
    public virtual bool UseSubstream { get; set; }

    /// <summary>
    /// Добавить окно 3D изображение к камере.
    /// </summary>
    public bool DisplayDepth3d
    {
        get => _displayDepth3d;
        set
        {
            _displayDepth3d = value;
            // Notifies the action given to SetVirtualData3D. No action is set before that call or
            // after a reset.
            UpdateDisplayDepth3d?.Invoke( value );
        }
    }
    
    protected Action<bool>? UpdateDisplayDepth3d { get; set; }

    /// <summary>
    /// Исходное 3D-изображение (например, "карта цвета" или палитра высот).
    /// </summary>
    private RasterImage SampleImage { get; set; }

    /// <inheritdoc />
    public FrameSourceStatistic Statistic { get; } = new();

    /// <inheritdoc />
    public abstract bool Pause { get; set; }

    /// <inheritdoc />
    public abstract void ProcessVideo();
    /// <inheritdoc />
    public abstract Task PlayVideoAsync( CancellationToken cancellationToken );

	/// <summary>
	/// Синхронизирующая последовательность кадров для отображения
	/// </summary>
	private readonly SyncImageQueue<VideoMessage, DepthVideoMessage> _frames = new();

	/// <summary>
	/// Serializes the overlay work in OnDecodeCallBack against disposal in ResetVirtualData3DAsync
	/// whenever each gets the slot within one second.
	/// </summary>
	private readonly SemaphoreSlim _virtualImageSemaphore = new( 1 );

	protected RealtimeControllerBase( IVisualConnector visualLayer )
	{
		_visualLayer = visualLayer;
		_overlayDepthProcess = new OverlayDepthProcess();

		// The realtime clock is corrected by the queue's time difference, through a TimeCorrector
		// over _frames.
		var synchronizer = new CatchingSynchronizer( new ClockBasedRealtimeSynchronizer( new MonotonicTimeProvider() ),
            new TimeCorrector( _frames ) );
			
		// Rendering is bound to the dispatcher of the thread that runs this constructor.
		var renderManager =
			new DispatcherRenderer( System.Windows.Threading.Dispatcher.CurrentDispatcher,
				new VideoStatisticAccumulator(), false );

		_pipeline = new RealtimeVideoPipeline<System.Windows.Media.Imaging.BitmapSource, Bgra>( this, synchronizer,
			renderManager, new MultiDecoderService( OnDecodeCallBack ) );
    }
    
    private void OnDecodeCallBack( OpenCvSharp.Mat bgrDepth )
    {
        // Runs the overlay only when depth display is on and a sample is set. The sample is
        // checked again after the wait because a reset may have cleared it in the meantime.
        if ( DisplayDepth3d && SampleImage != null )
        {
            // Waits at most one second. On timeout the overlay still runs, and taken keeps the
            // finally block from releasing a slot it never got.
            var taken = _virtualImageSemaphore.Wait( 1000 );
            try
            {
                if ( SampleImage != null )
                    _overlayDepthProcess.Processing( bgrDepth, SampleImage );
            }
            finally
            {
                if ( taken )
                    _virtualImageSemaphore.Release();
            }
        }
    }

    public virtual void SetVirtualData3D( byte[]? sampleData3D, Action<bool> updateAction )
    {
        // Null data leaves the current sample and update action in place.
        if ( sampleData3D == null )
            return;
        
        SampleImage = ImagesSource.CreateVirtualSample( sampleData3D, RasterType.Rgb24 );
        UpdateDisplayDepth3d = updateAction;
    }

    public virtual async Task ResetVirtualData3DAsync()
    {
        // The sample is disposed under the same lock the decode callback uses, and the action is
        // cleared afterwards.
        var taken =  await _virtualImageSemaphore.WaitAsync( 1000 );
        
        try
        {
            SampleImage?.Dispose();
            SampleImage = null;
        }
        finally
        {
            if ( taken )
                _virtualImageSemaphore.Release();
        }

        UpdateDisplayDepth3d = null;
    }

    private VideoIndexFixer _indexFixer = new();

    /// <summary>
    /// Unlike the other constructor, this one builds no pipeline or overlay processor; it only
    /// stores the visual layer.
    /// </summary>
    protected RealtimeControllerBase( [NotNull] Uri source, IVisualConnector visualLayer )
    {
        _visualLayer = visualLayer;
    }

    protected void Enqueue( VideoMessage message )
    {
        _frames.Enqueue( message );
    }

    protected void Enqueue( TelreRexImage image )
    {
        var message = new VideoMessage( image );
		
        // Assigns key and delta frame indexes before queuing; see VideoIndexFixer.
        _indexFixer.Make( message );

        Enqueue( message );
    }
    
    protected void Enqueue( DepthVideoMessage message )
    {
        // Depth messages have their key-frame index raised by one before queuing.
        message.KeyFrameIdx++;
        _frames.Enqueue( message );
    }

    private bool TryDequeue( out VideoMessage message, out DepthVideoMessage depthMessage )
    {
        // FrameComparer.Make decides how colour and depth messages are paired when dequeuing.
        var dequeued = _frames.TryDequeue( out message, out depthMessage, FrameComparer.Make );

        // The depth frame takes the colour frame's timestamp, so both share one timeline.
        if ( depthMessage != null )
            depthMessage.Timestamp = message.Timestamp;
        
        return dequeued;
    }

    protected virtual void ClearFrames()
    {
        _frames.Clear();
    }
    
    /// <summary>
    /// Проверяет, что кадр не устарел.
    /// </summary>
    public bool IsFrameActual( IChannelMessage frame )
    {
        // Every frame counts as actual, so IsFrameValid accepts all audio frames.
        return true;
    }

    /// <inheritdoc />
    public bool IsFrameValid( IAudioMessage audioFrame ) => IsFrameActual( audioFrame );
    
    /// <inheritdoc />
    public virtual void Dispose()
    {
        // Stops the main video on the visual layer. Camera3DVideoController calls this after its
        // own cleanup.
        _visualLayer.StopMainVideo();
    }

    /// <inheritdoc />
    public virtual Task ProcessAudioAsync() => Task.CompletedTask;
    /// <inheritdoc />
    public virtual void StopAudioProcessAsync()
    {
       
    }

    public async Task<IVideoMessage> GetNextFrameAsync( CancellationToken cancellationToken )
    {
        VideoMessage image;
        DepthVideoMessage depthImage;

        // Polls every millisecond while paused or while no pair is ready. Cancellation ends the
        // wait with the OperationCanceledException thrown by Task.Delay.
        while ( Pause || !TryDequeue( out image, out depthImage ) )
            await Task.Delay( 1, cancellationToken ).ConfigureAwait( false );

        // Exactly one message of the pair is returned, and the other one's native buffer is freed
        // here. When depth display is on and a depth frame is present, the depth frame is
        // returned; otherwise the colour frame is.
        if ( DisplayDepth3d && depthImage != null )
        {
            ClearVideoMessage( image );
            return depthImage;
        }

        ClearVideoMessage( depthImage );
        return image;
    }

    /// <summary>
    /// Disposes the payload only when it is a SafeNativeMemoryHandle; null messages and other
    /// payloads are left alone.
    /// </summary>
    private static void ClearVideoMessage( IVideoMessage? videoMessage ) => ( ( videoMessage as IChannelMessage )?.Data as SafeNativeMemoryHandle )?.Dispose();

    /// <summary>
    /// Reports no user events and always completes with an empty list.
    /// </summary>
    public virtual Task<IReadOnlyList<IAutomationAction>> GetUserEventsAsync( CancellationToken cancellationToken ) => Task.FromResult<IReadOnlyList<IAutomationAction>>( new List<IAutomationAction>() );

    /// <summary>
    /// Audio goes through a realtime pipeline that reads from this controller and decodes with
    /// SmartAudioDecoderAdapter.
    /// </summary>
    public AudioPipelineBase CreatePipeline() =>
        new RealtimeAudioPipeline( this, new SmartAudioDecoderAdapter() );

    public void ChangeStatus( ConnectionStatusType status, string message )
    {
        _visualLayer.ChangeStatus( status, message );
    }
    
    /// <summary>
    /// Оповещает подписчиков события об изменении доступности контроллера.
    /// </summary>
    /// <param name="canConnectServer">Доступность сервера</param>
    /// <param name="canRealtimeVideoChannel">Доступность видеоканала реального времени</param>
    protected void RaiseAvailabilityChanged( bool canConnectServer, bool canRealtimeVideoChannel )
    {
        // The controller counts as available only when both inputs are true; for example, true and
        // false give false.
        var args = new AvailabilityChangedEventArgs( canConnectServer & canRealtimeVideoChannel );
        AvailabilityChanged?.Invoke( this, args );
    }

    public class AvailabilityChangedEventArgs : EventArgs
    {
        public bool Available { get; }
			
        public AvailabilityChangedEventArgs( bool available )
        {
            Available = available;
        }
    }
}
