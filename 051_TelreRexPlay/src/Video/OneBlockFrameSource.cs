/*
 * Buffers frames pulled from an inner frame source and trims the queue to recent blocks, each a
 * key frame followed by its P frames. RequestNextFrame awaits one frame from the inner source and
 * queues it. GetNextFrameAsync hands out queued frames synchronously and throws when none are
 * queued, so a request must come before a read. P frames that arrive before any key frame since
 * the last Clear are dropped, and Clear empties the whole queue.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Play.Decoding;

namespace TelreRex.Play.Video;

internal class OneBlockFrameSource : IRawFrameSource
{
    private readonly ConcurrentQueue<IVideoMessage> _currentBlockQueue = new();


    FrameSourceStatistic IRawFrameSource.Statistic { get; }
    
    public bool FramesExist => _framesCount > 0;
    private bool KeyFrameExists => _keyFramesCount > 0;


    /// <summary>
    /// These counters track the queue contents so FramesExist and trimming need not scan it; every
    /// enqueue and dequeue goes through the helpers below to keep them in step.
    /// </summary>
    private volatile int _framesCount;
    private volatile int _keyFramesCount;

    /// <summary>
    /// Set when a key frame is queued and reset by Clear, so the P frames that follow a key frame
    /// are kept even once that key frame has been dequeued for decoding.
    /// </summary>
    private volatile bool _keyFrameReceived;


    private IRawFrameSource FrameSource { get; }

    public OneBlockFrameSource(IRawFrameSource frameSource)
    {
        FrameSource = frameSource;
    }


    public async Task RequestNextFrame(CancellationToken cancellationToken)
    {
        var frame = await FrameSource
            .GetNextFrameAsync(cancellationToken)
            .ConfigureAwait(false);

        AddFrameToQueue(frame);
    }

    public Task<IVideoMessage> GetNextFrameAsync(CancellationToken cancellationToken)
    {
        if (!FramesExist)
        {
            throw new InvalidOperationException("One block frame queue not contains any frames");
        }

        Trace.WriteLine($"%%% dequeue {_framesCount}");

        return Task.FromResult(GetFrameFromQueue());
    }

    public bool IsFrameActual(IChannelMessage frame)
    {
        return FrameSource.IsFrameActual(frame);
    }

    public void Clear()
    {
        ClearQueueByKeyFrameCount();
        _keyFrameReceived = false;
    }


    private void AddFrameToQueue(IVideoMessage frame)
    {
        var isKeyFrame = frame.IsKeyFrame;

        if (isKeyFrame == false && _keyFrameReceived == false)
        {
            // No P Frames while no key frames
            return;
        }

        if (isKeyFrame)
        {
            // With more than one key frame queued, older blocks are dropped down to the newest
            // before the new key frame is added, so at most two key frames remain. Example: the
            // queue K1 P K2 P is trimmed to K2 P, then K3 is appended.
            if (_keyFramesCount > 1)
            {
                ClearQueueByKeyFrameCount(1);
            }
            AddKeyFrame(frame);
        }
        else
        {
            AddPFrame(frame);
        }
    }

    private IVideoMessage GetFrameFromQueue()
    {
        _currentBlockQueue.TryDequeue(out var encodedFrame);

        // TryDequeue leaves the out value null on an empty queue, so an empty queue also throws
        // here.
        if (encodedFrame == null)
        {
            throw new InvalidOperationException("Null frame in one block queue");
        }

        if (encodedFrame.IsKeyFrame)
        {
            _keyFramesCount--;
        }
        _framesCount--;

        return encodedFrame;
    }

    private void AddKeyFrame(IVideoMessage keyFrame)
    {
        _currentBlockQueue.Enqueue(keyFrame);

        _keyFramesCount++;
        _framesCount++;
        _keyFrameReceived = true;
    }

    private void AddPFrame(IVideoMessage pFrame)
    {
        _currentBlockQueue.Enqueue(pFrame);

        _framesCount++;
    }

    private void ClearQueueByKeyFrameCount(int neededKeyFramesCount = 0)
    {
        // The first loop dequeues from the front until neededKeyFramesCount key frames remain.
        // This can leave P frames of the last removed block at the front, and the second loop
        // drops those up to the next key frame. With a count of 0 the whole queue is emptied.
        while (_keyFramesCount > neededKeyFramesCount)
        {
            GetFrameFromQueue();
        }

        while (_currentBlockQueue.TryPeek(out var peekedFrame))
        {
            if (peekedFrame.IsKeyFrame)
            {
                break;
            }

            GetFrameFromQueue();
        }
    }
}
