/*
 * Buffers main frames and optional meta frames under one lock so that a consumer can take them as
 * matched pairs while stale frames are discarded to stay near real time. When an enqueue goes past
 * its lag limit or its queue holds more than 128 items, older frames are dropped first. The first
 * meta item switches the class into paired mode permanently. From then on, TryDequeue waits for
 * both queues and uses the caller's predicate to discard the older head.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace TelreRex.Analytics.Sources.TelreRex;

public class SyncImageQueue<TMain, TMeta> : IImageQueue
    where TMain : IFrameQueueItem
    where TMeta : IFrameQueueItem
{
    public ILogger? Logger { get; set; }

    private const int MaxMetaCount = 128;
    private const int MaxMainCount = 128;

    /// <summary>
    /// Counts of key frames currently queued. They are kept exact only because every removal goes
    /// through Dequeue or DequeueMeta.
    /// </summary>
    private int _countIsKeyFrame;
    private int _countMetaIsKeyFrame;

    private readonly FrameQueue<TMain> _queue;
    private readonly FrameQueue<TMeta> _metaQueue;

    public TimeSpan MaxRealtimeDelay { get; set; } = TimeSpan.FromSeconds(3);
    public int Count => _queue.Count + _metaQueue.Count;
    public int CountDeletedFrame { get; private set; }
    public TimeSpan TimeDifference { get; set; }
    public TimeSpan TimeMetaDifference { get; set; }
    
    /// <summary>
    /// Set by the first meta enqueue and never reset, not even by Clear.
    /// </summary>
    private bool _hasDepthFrames;

    private readonly object _syncRoot = new();

    private const int LagFactor = 3;
    private const int DepthLagFactor = 6;

    public SyncImageQueue()
    {
        _queue = new FrameQueue<TMain>();
        _metaQueue = new FrameQueue<TMeta>();
    }

    public void Enqueue(TMain item)
    {
        lock (_syncRoot)
        {
            TimeDifference = _queue.GetTimeDifference(item);
            var cycleOffset = _hasDepthFrames ? DepthLagFactor : LagFactor;
            
            // With the default 3 s delay, main frames may lag 9 s, or 18 s once meta frames exist,
            // before dropping.
            if (TimeDifference.Ticks > cycleOffset * MaxRealtimeDelay.Ticks || _queue.Count > MaxMainCount)
            {
                Drop();
                TimeDifference = _queue.GetTimeDifference(item);
            }

            if (_queue.IsKey(item)) _countIsKeyFrame++;

            _queue.Enqueue(item);
        }
    }
    
    public void Enqueue(TMeta item)
    {
        lock (_syncRoot)
        {
            _hasDepthFrames = true;
            TimeMetaDifference = _metaQueue.GetTimeDifference(item);

            if (TimeMetaDifference.Ticks > LagFactor * MaxRealtimeDelay.Ticks || _metaQueue.Count > MaxMetaCount)
            {
                DropMeta();
                TimeMetaDifference = _metaQueue.GetTimeDifference(item);
            }

            if (_metaQueue.IsKey(item)) _countMetaIsKeyFrame++;

            _metaQueue.Enqueue(item);
        }
   }

    private void Drop()
    {
        while (_countIsKeyFrame > 0 && _queue.Count > 0)
        {
            var item = _queue.Peek();
            // Stops only at the last queued key frame, so the queue is trimmed to start there;
            // with no key frames queued, nothing is dropped.
            if (_queue.IsKey(item) && _countIsKeyFrame == 1) return;

            Dequeue();
            CountDeletedFrame++;

            Logger?.LogDebug("Dropped after max lag: {queue} < {max}", TimeDifference.Ticks, MaxRealtimeDelay.Ticks);
        }
    }
    
    private void DropMeta()
    {
        while (_metaQueue.Count > 0)
        {
            var item = _metaQueue.Peek();
            // There is no key-frame guard here, so with no key frame queued the meta queue is
            // emptied entirely.
            if (_metaQueue.IsKey(item) && _countMetaIsKeyFrame == 1) return;

            DequeueMeta();
            CountDeletedFrame++;
        }
   }

    public bool TryDequeue([NotNullWhen(true)] out TMain? mainItem, out TMeta? metaItem, Func<TMain, TMeta, int> predicate)
    {
        lock (_syncRoot)
        {
            if (_queue.Count == 0)
            {
                mainItem = default;
                metaItem = default;
                return false;
            }

            if (_hasDepthFrames)
            {
                if (_metaQueue.Count == 0)
                {
                    mainItem = default;
                    metaItem = default;
                    return false;
                }

                mainItem = _queue.Peek();
                metaItem = _metaQueue.Peek();

                // Negative discards the main head and positive discards the meta head; the method
                // then retries until the heads match or a queue is empty.
                switch (predicate(mainItem, metaItem))
                {
                    case < 0:
                        Dequeue();
                        break;

                    case 0:
                        mainItem = Dequeue();
                        metaItem = DequeueMeta();
                        return true;

                    case > 0:
                        DequeueMeta();
                        break;
                }

                CountDeletedFrame++;
                Logger?.LogDebug("????");

                return TryDequeue(out mainItem, out metaItem, predicate);
            }
            
            // TimeDifference is the value from the last main enqueue, and GetMaxDelay yields plain
            // MaxRealtimeDelay here.
            mainItem = Dequeue();
            metaItem = default;

            var maxDelay = GetMaxDelay();
            if (TimeDifference <= maxDelay) return true;

            // Drop to I-frame
            while (_countIsKeyFrame > 0 && _queue.Count > 0)
            {
                // With the queue K1 P K2 P, K1 is taken first, then the loop removes P and K2 and
                // returns K2, leaving the last P.
                mainItem = Dequeue();
                CountDeletedFrame++;
            }

            return true;
        }
    }
    
    private TimeSpan GetMaxDelay() => _hasDepthFrames ? MaxRealtimeDelay * DepthLagFactor : MaxRealtimeDelay;


    private TMain Dequeue()
    {
        var item = _queue.Dequeue();
        if (_queue.IsKey(item)) _countIsKeyFrame--;

        return item;
    }

    private TMeta DequeueMeta()
    {
        var item = _metaQueue.Dequeue();
        if (_metaQueue.IsKey(item)) _countMetaIsKeyFrame--;

        return item;
    }

    /// <summary>
    /// Each cleared item counts as deleted.
    /// </summary>
    public void Clear()
    {
        lock (_syncRoot)
        {
            while (_queue.Count > 0)
            {
                Dequeue();
                CountDeletedFrame++;
            }

            while (_metaQueue.Count > 0)
            {
                DequeueMeta();
                CountDeletedFrame++;
            }

            Logger?.LogDebug("Dropped when cleared!");
        }
    }
}
