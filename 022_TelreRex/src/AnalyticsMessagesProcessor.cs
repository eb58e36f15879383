/*
 * Attaches a key-frame image to video analytics packets, then hands them to a main callback and to
 * per-subscription callbacks. Each key frame received replaces a single cached image and drains a
 * queue of waiting packets; Tick drains the same queue using whatever image is cached. Enqueue
 * delivers a packet at once when it already carries an image or the cached image is fresh, and
 * otherwise queues it in arrival order. Draining runs under one lock and stops at the first packet
 * still waiting for a suitable image, so later packets never overtake it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using TelreRex.Messaging;

namespace TelreRex
{
    internal class AnalyticsMessagesProcessor : IDisposable
    {
        /// <summary>
        /// A queued packet that has waited this long is delivered even without a matching image.
        /// </summary>
        private static readonly TimeSpan ImageWaitingTimeout = TimeSpan.FromMilliseconds(3000);
        /// <summary>
        /// On timeout, the cached image is still attached only if it is younger than this.
        /// </summary>
        private static readonly TimeSpan CachedImageTimeout = TimeSpan.FromMilliseconds(10000);
        /// <summary>
        /// Enqueue attaches the cached image right away only when it was received less than this
        /// long ago.
        /// </summary>
        private static readonly TimeSpan CachedImageLagLimit = TimeSpan.FromMilliseconds(500);
        /// <summary>
        /// How many key frames the cached image may be past a packet's key frame index and still be
        /// attached to it.
        /// </summary>
        private static readonly int CachedImageKeyFramesAheadLimit = 2;
        private readonly Action<VideoAnalyticsPacket> _onAnalyticMessage;
        /// <summary>
        /// Swapped as a whole by OnImageBlockReceived; readers copy it to a local first, so one
        /// call works with one image throughout.
        /// </summary>
        private CachedImage _cachedImage;

        /// <summary>
        /// These callbacks get each packet as soon as Enqueue sees it, before any image is
        /// attached.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Action<VideoAnalyticsPacket>> _withoutImageSubscriptions =
            new ConcurrentDictionary<Guid, Action<VideoAnalyticsPacket>>();

        /// <summary>
        /// These callbacks run after the main callback once a packet leaves with its image, or
        /// leaves without one after timing out.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Action<VideoAnalyticsPacket>> _withImageSubscriptions =
            new ConcurrentDictionary<Guid, Action<VideoAnalyticsPacket>>();

        private readonly ConcurrentQueue<QueueItem> _queue = new ConcurrentQueue<QueueItem>();
        private readonly object _processQueueSyncRoot = new object();

        public AnalyticsMessagesProcessor(Action<VideoAnalyticsPacket> onAnalyticMessage)
        {
            _onAnalyticMessage = onAnalyticMessage;
        }

        public void OnImageBlockReceived(TelreRexImageBlock block)
        {
            // Delta frames are dropped; only key frames are cached.
            if (!block.IsKeyFrame) return;

            var cachedImage = _cachedImage = new CachedImage(block);

            ProcessQueue(cachedImage);
        }

        public void Enqueue(VideoAnalyticsPacket packet)
        {
            // A packet that brings its own image goes only to the main callback and skips both
            // subscription sets.
            if (packet.ExtraData is FeverData extraData && extraData.Image != null)
            {
                _onAnalyticMessage(packet);
                return;
            }

            foreach (var action in _withoutImageSubscriptions.Values)
            {
                action(packet);
            }

            var cachedImage = _cachedImage;
            // The packet is queued instead when nothing is cached, the image is 500 ms old or
            // more, or its frame is null.
            if (cachedImage != null && cachedImage.Elapsed < CachedImageLagLimit)
            {
                TelreRexImage image = cachedImage.Frame;
                if (image != null)
                {
                    packet.Image = image;
                    _onAnalyticMessage(packet);
                    foreach (var action in _withImageSubscriptions.Values)
                    {
                        action(packet);
                    }

                    return;
                }
            }

            // The QueueItem stopwatch starts here and measures how long the packet waits.
            _queue.Enqueue(new QueueItem(packet));
        }

        public void Tick()
        {
            ProcessQueue(_cachedImage);
        }

        /// <summary>
        /// Works on the image passed in, not the field, so a key frame that arrives during the loop
        /// does not change the image used in this pass.
        /// </summary>
        private void ProcessQueue(CachedImage cachedImage)
        {
            bool ProcessByKeyFrameIndex(VideoAnalyticsPacket @event)
            {
                // Example: a packet at index 10 with cached index 9 gives 1 and stays queued; with
                // cached index 12 it gives -2 and gets the image; with cached index 13 it gives -3
                // and is delivered without one.
                var dif = @event.KeyFrameIdx - cachedImage.KeyFrameIndex;
                if (dif > 0)
                {
                    return false;
                }

                if (dif >= -CachedImageKeyFramesAheadLimit)
                    @event.Image = cachedImage.Frame;

                return true;
            }

            bool ProcessByTime(VideoAnalyticsPacket @event, TimeSpan eventElapsedTime)
            {
                // An image older than the packet's wait arrived before the packet was queued, so
                // the packet keeps waiting for a newer key frame.
                if (cachedImage.Elapsed > eventElapsedTime)
                {
                    return false;
                }

                @event.Image = cachedImage.Frame;

                return true;
            }

            void ProcessTimedOut(VideoAnalyticsPacket @event)
            {
                // A timed-out packet is delivered either way; this only decides whether it carries
                // the last image.
                if (cachedImage != null && cachedImage.Elapsed < CachedImageTimeout)
                {
                    @event.Image = cachedImage.Frame;
                }
            }

            lock (_processQueueSyncRoot)
            {
                // Peek, not dequeue: a packet that must wait stays at the head and holds back
                // everything behind it.
                while (_queue.TryPeek(out var queueItem))
                {
                    var @event = queueItem.Event;
                    var eventElapsedTime = queueItem.Elapsed;
                    if (eventElapsedTime >= ImageWaitingTimeout)
                    {
                        ProcessTimedOut(@event);
                    }
                    else
                    {
                        // With no image cached, nothing can be matched until the head packet times
                        // out.
                        if (cachedImage == null)
                        {
                            break;
                        }

                        // A key frame index of 0 is treated as absent, so matching falls back to
                        // arrival time.
                        if (@event.KeyFrameIdx == 0)
                        {
                            if (!ProcessByTime(@event, eventElapsedTime))
                                break;
                        }
                        else
                        {
                            if (!ProcessByKeyFrameIndex(@event))
                                break;
                        }
                    }

                    _queue.TryDequeue(out _);
                    _onAnalyticMessage(@event);

                    foreach (var action in _withImageSubscriptions.Values)
                    {
                        action(@event);
                    }
                }
            }
        }
        
        /// <summary>
        /// Every mode other than WithoutImage receives packets after image matching; reusing an id
        /// replaces its callback.
        /// </summary>
        public void AddSubscription(Guid subId, Action<VideoAnalyticsPacket> onAnalyticMessage, DetectorSubscriptionMode detectorSubscriptionMode)
        {
            if (detectorSubscriptionMode == DetectorSubscriptionMode.WithoutImage)
            {
                _withoutImageSubscriptions.AddOrUpdate(
                    subId, 
                    _ => onAnalyticMessage,
                    (_, _) =>  onAnalyticMessage);
            }
            else
            {
                _withImageSubscriptions.AddOrUpdate(
                    subId, 
                    _ => onAnalyticMessage,
                    (_, _) =>  onAnalyticMessage);
            }

        }
        
        public void Dispose()
        {
            _withImageSubscriptions.Clear();
            _withoutImageSubscriptions.Clear();
        }

        /// <summary>
        /// The id is removed from both sets, since AddSubscription may have put it in either.
        /// </summary>
        public void CloseSubscription(Guid subId)
        {
            try
            {
                _withImageSubscriptions.TryRemove(subId, out _);
                _withoutImageSubscriptions.TryRemove(subId, out _); 
            }
            catch (ArgumentNullException)
            {
            }
        }
        
        private class QueueItem
        {
            private readonly Stopwatch _stopwatch;

            public VideoAnalyticsPacket Event { get; }

            public TimeSpan Elapsed => _stopwatch.Elapsed;

            public QueueItem(VideoAnalyticsPacket @event)
            {
                Event = @event;
                _stopwatch = Stopwatch.StartNew();
            }
        }

        private class CachedImage
        {
            private TelreRexImage _frame;
            private readonly Stopwatch _stopwatch;

            private TelreRexImageBlock ImageBlock { get; }

            public TimeSpan Elapsed => _stopwatch.Elapsed;

            /// <summary>
            /// The block is deblocked only on first access, and its first image is kept for later
            /// calls.
            /// </summary>
            public TelreRexImage Frame => _frame ?? (_frame = ImageBlock.Deblock()[0]);

            public int KeyFrameIndex => ImageBlock.KeyFrameIndex;

            public CachedImage(TelreRexImageBlock imageBlock)
            {
                ImageBlock = imageBlock;
                _stopwatch = Stopwatch.StartNew();
            }
        }
    }
}
