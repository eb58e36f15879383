using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Decoding;
using TelreRex.Play.Rendering;
using TelreRex.Play.Video;

namespace TelreRex.Play.Wpf;

/// <summary>
/// The video pipeline of an archive channel. Unlike the realtime pipeline it runs no loop of its
/// own: the player that keeps the channels of a grid in step asks it for one frame at a time
/// (ProcessAsync), which it takes from the frame source, decodes and renders. The last frame shown
/// stays for snapshots and redraws.
/// </summary>
public class ArchiveVideoPipeline<TImage, TDec> : IVideoPipeline<TImage> where TDec : class, IFrameHandle, new()
{
    private readonly SemaphoreSlim _processLock = new(1, 1);
    private readonly object _frameLock = new();
    private readonly CancellationTokenSource _lifetime = new();
    private readonly SuspendableAsync _isSuspended = new();

    private IRenderTarget<TImage> _renderTarget;
    private IVideoMessage _heldFrame;
    private StreamedDecodedFrameWrapper<TDec> _lastRendered;
    private TDec _lastRenderedBuffer;
    private TDec _freeBuffer;
    private bool _stopped;

    private IRawFrameSource RawFrameSource { get; }
    private IFrameRenderer<TImage> FrameRenderer { get; }
    private IDecoderService<TDec> DecoderService { get; }

    public ArchiveVideoPipeline(IRawFrameSource rawFrameSource, IFrameRenderer<TImage> renderer, IDecoderService<TDec> decoderService)
    {
        RawFrameSource = rawFrameSource ?? throw new ArgumentNullException(nameof(rawFrameSource));
        FrameRenderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        DecoderService = decoderService ?? throw new ArgumentNullException(nameof(decoderService));
    }

    /// <summary>
    /// The last frame rendered; null before the first.
    /// </summary>
    public IVideoMessage LastRenderedFrame => _lastRendered?.RawFrame;

    public void Start(IRenderTarget<TImage> renderTarget)
    {
        _renderTarget = renderTarget ?? throw new ArgumentNullException(nameof(renderTarget));
    }

    public void Suspend() => _isSuspended.Suspend();

    public void Unsuspend() => _isSuspended.Unsuspend();

    /// <summary>
    /// A frame taken from the source and not shown yet (when showing it was cancelled); null when
    /// there is none.
    /// </summary>
    public IVideoMessage GetNextFrame()
    {
        lock (_frameLock)
        {
            return _heldFrame;
        }
    }

    /// <summary>
    /// Drops the held frame, so the next frame comes from the source.
    /// </summary>
    public void ReleaseFrame(IVideoMessage frame)
    {
        lock (_frameLock)
        {
            if (ReferenceEquals(_heldFrame, frame))
                _heldFrame = null;
        }
    }

    /// <summary>
    /// After a seek: the held frame belongs to the old position and is dropped.
    /// </summary>
    public void SetStateToAwait()
    {
        lock (_frameLock)
        {
            _heldFrame = null;
        }
    }

    /// <summary>
    /// Shows the next frame of the source: the held one, else the next one it gives. Frames the
    /// source no longer counts as actual, and frames that fail to decode, are skipped; while
    /// suspended, frames are taken and not shown.
    /// </summary>
    public async Task ProcessAsync(CancellationToken cancellationToken)
    {
        if (_stopped || _renderTarget == null)
            return;

        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _lifetime.Token);
        var token = linked.Token;
        await _processLock.WaitAsync(token).ConfigureAwait(false);
        try
        {
            var frame = GetNextFrame() ?? await RawFrameSource.GetNextFrameAsync(token).ConfigureAwait(false);
            lock (_frameLock)
            {
                _heldFrame = frame;
            }

            token.ThrowIfCancellationRequested();
            ReleaseFrame(frame);

            if (frame.MessageType == ChannelMessageType.OutdateStateChecking)
            {
                _renderTarget.CheckFrameIsActualFor(frame.Timestamp);
                return;
            }

            if (_isSuspended.IsSuspended || !RawFrameSource.IsFrameActual(frame))
                return;

            TDec buffer;
            lock (_frameLock)
            {
                buffer = _freeBuffer ?? new TDec();
                _freeBuffer = null;
            }

            if (!DecoderService.Process(frame, buffer))
            {
                ReturnBuffer(buffer);
                return;
            }

            var wrapper = new StreamedDecodedFrameWrapper<TDec>(frame, buffer)
            {
                DecodingStatistic = new DecodingStatistic(),
                RenderingStatistic = new RenderingStatistic(),
                FrameSourceStatistic = RawFrameSource.Statistic,
            };
            FrameRenderer.PrepareFrame(_renderTarget, wrapper);
            await FrameRenderer.RenderOnTargetAsync(_renderTarget, wrapper, token).ConfigureAwait(false);

            TDec previous;
            lock (_frameLock)
            {
                previous = _lastRenderedBuffer;
                _lastRendered = wrapper;
                _lastRenderedBuffer = buffer;
            }

            if (previous != null)
                ReturnBuffer(previous);
        }
        finally
        {
            _processLock.Release();
        }
    }

    public async Task StopAsync()
    {
        if (_stopped)
            return;

        _stopped = true;
        _lifetime.Cancel();
        await _processLock.WaitAsync().ConfigureAwait(false);
        try
        {
            lock (_frameLock)
            {
                _lastRenderedBuffer?.Dispose();
                _lastRenderedBuffer = null;
                _lastRendered = null;
                _freeBuffer?.Dispose();
                _freeBuffer = null;
                _heldFrame = null;
            }

            DecoderService.Dispose();
            FrameRenderer.Dispose();
        }
        finally
        {
            _processLock.Release();
        }
    }

    public Snapshot<TImage> CreateVideoSnapshot(IRenderTarget<TImage> renderTarget)
    {
        lock (_frameLock)
        {
            if (_lastRendered == null)
                return null;

            var wrapper = new DecodedFrameWrapper<TDec>(_lastRendered.RawFrame, _lastRenderedBuffer);
            using var holder = FrameRenderer.CreateHolder();
            wrapper.FillImage(holder, () => { }, renderTarget.OptimizePerformance, renderTarget.IsUsingDeeperColor);
            return new Snapshot<TImage>(_lastRendered.RawFrame, holder.Image);
        }
    }

    public async Task ReDrawLastFrameAsync(IRenderTarget<TImage> renderTarget)
    {
        if (_stopped)
            return;

        await _processLock.WaitAsync(_lifetime.Token).ConfigureAwait(false);
        try
        {
            var last = _lastRendered;
            if (last != null && last.RawFrame.MessageType == ChannelMessageType.StreamData)
            {
                FrameRenderer.PrepareFrame(renderTarget, last);
                await FrameRenderer.RenderOnTargetAsync(renderTarget, last, _lifetime.Token).ConfigureAwait(false);
            }
        }
        finally
        {
            _processLock.Release();
        }
    }

    private void ReturnBuffer(TDec buffer)
    {
        lock (_frameLock)
        {
            if (_freeBuffer == null)
                _freeBuffer = buffer;
            else
                buffer.Dispose();
        }
    }
}
