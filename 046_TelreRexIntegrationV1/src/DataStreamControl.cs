/*
 * Throttles an archive subscription by how much video is buffered. Callers report each message
 * entering and leaving the buffer through OnEnqueue and OnDequeue, which track the time span
 * between the oldest and newest buffered keyframes. GuardOverflow pauses or resumes the
 * subscription from that span and the Paused flag, under the lock shared with the subscription's
 * owner.
 */
using System;
using System.Threading;
using TelreRex.Archive;
using TelreRex.Client.SDK;
using TelreRex.Play.Video;

namespace TelreRex.IntegrationV1;

internal class DataStreamControl
{
    private readonly TelreRexArchiveSubscription _subscription;
    private readonly object _subLocker;
    private int _currentSize;
    /// <summary>
    /// Starts true, so GuardOverflow keeps the subscription paused until Continue is called.
    /// </summary>
    public bool Paused { get; private set; } = true;

    private DateTime _bufferEndTime  = DateTime.MinValue;
    private DateTime _bufferStartTime = DateTime.MinValue;
    private TimeSpan _bufferDuration = TimeSpan.Zero;
    private readonly object _bufferDurationSycRoot = new();

    /// <summary>
    /// With both limits at 3 s, a span above 3 s pauses and below 3 s resumes; exactly 3 s changes
    /// nothing.
    /// </summary>
    private static readonly TimeSpan VideoBufferMin = TimeSpan.FromMilliseconds(3000);
    private static readonly TimeSpan VideoBufferMax = TimeSpan.FromMilliseconds(3000);

    public DataStreamControl(TelreRexArchiveSubscription subscription, object subLocker)
    {
        _subLocker = subLocker;
        _subscription = subscription;
    }

    public void Pause()
    {
        Paused = true;
        GuardOverflow();
    }

    public void Continue()
    {
        Paused = false;
        GuardOverflow();
    }

    public void GuardOverflow()
    {
        lock (_subLocker)
        {
            if (!_subscription.IsConnected)
            {
                return;
            }

            if (Paused || IsPauseThreshold)
            {
                _subscription.Pause();
            }
            else if (IsContinueThreshold)
            {
                _subscription.Continue();
            }
        }
    }

    private bool IsPauseThreshold => _bufferDuration > VideoBufferMax;
    private bool IsContinueThreshold => _bufferDuration < VideoBufferMin;
    public bool IsDataEnough => _bufferDuration > TimeSpan.Zero;

    public void OnEnqueue(ChannelMessage image)
    {
        Interlocked.Add(ref _currentSize, image.Data.Size);

        // Only keyframes move the window; other messages just change the byte total.
        if (image is not VideoMessage { IsKeyFrame: true })
        {
            return;
        }

        lock (_bufferDurationSycRoot)
        {
            _bufferEndTime = image.Timestamp;
            // MinValue marks an empty window, so the first keyframe opens it with zero span.
            if (_bufferStartTime == DateTime.MinValue)
            {
                _bufferStartTime = _bufferEndTime;
                _bufferDuration = TimeSpan.Zero;
            }
            else
            {
                // Duration() keeps the span positive; a start of 10:00:00 and an end of 10:00:04
                // give 4 s, which exceeds the pause limit.
                _bufferDuration = _bufferEndTime.Subtract(_bufferStartTime).Duration();
            }
        }
    }

    public void OnDequeue(ChannelMessage image)
    {
        Interlocked.Add(ref _currentSize, -image.Data.Size);

        if (image is not VideoMessage { IsKeyFrame: true })
        {
            return;
        }

        lock (_bufferDurationSycRoot)
        {
            _bufferStartTime = image.Timestamp;
            _bufferDuration = _bufferEndTime.Subtract(_bufferStartTime).Duration();
            // Dequeuing the newest keyframe empties the window, so the next enqueued keyframe
            // restarts it.
            if (_bufferDuration == TimeSpan.Zero)
            {
                _bufferStartTime = DateTime.MinValue;
            }
        }
    }
}
