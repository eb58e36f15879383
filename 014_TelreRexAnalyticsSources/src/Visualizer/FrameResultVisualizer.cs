/*
 * Shows imaged analytics results in one OpenCV window per channel. Process releases non-imaged
 * messages at once and queues the rest on the channel's ChannelVisualizer, which is created on
 * first use. Each visualizer runs a long-running task whose loop takes queued results, shows the
 * original-quality BGR image, lets the message go and paces itself by the frame timestamps.
 * AddResult and that loop share the queue under a lock.
 */
using JetBrains.Annotations;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Visualization.Analytics;
using OpenCvSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Analytics.Sources.Visualizer
{
    /// <summary>
    /// Аналитическое постобработка результата последнего этапа контроллера
    /// </summary>
    public class FrameResultVisualizer : IImagedResultProcessor
    {
        private readonly ConcurrentDictionary<int, ChannelVisualizer> _results = new ();

        public bool OnlyProcessedResults { get; } = false;

        /// <summary>
        /// Always 1, whatever the channel count.
        /// </summary>
        public int GetCalcInboundCapacity(int maxChannelsCount) => 1;

        public TimeSpan MinPostInterval => TimeSpan.Zero;

        public void Process(IBusMessage message, Action releaseMessage)
        {
            if (message is not ImagedBusMessage resultMsg)
            {
                releaseMessage();
                return;
            }

            var result = resultMsg.FrameResult;

            var channelId = result.ChannelID;
            var visualizer = _results.GetOrAdd(channelId, CreateChannelVisualizer);

            visualizer.AddResult(result, releaseMessage);
        }

        private ChannelVisualizer CreateChannelVisualizer(int id)
        {
            ChannelVisualizer visualizer = new(id);
            Task.Factory
                .StartNew(
                    () =>
                    {
                        Thread.CurrentThread.Name = $"Channel visualizer #{id}";
                        visualizer.ProcessQueue();
                    },
                    TaskCreationOptions.LongRunning)
                .ContinueWith(t => RemoveChannelVisualizer(id));
            return visualizer;
        }

        private bool RemoveChannelVisualizer(int id)
        {
            return _results.TryRemove(id, out _);
        }
    }

    internal class ChannelVisualizer
    {
        /// <summary>
        /// At most 10 results wait per channel. The same figure sets how many milliseconds each
        /// queued result takes off the display delay.
        /// </summary>
        private const int Capacity = 10;

        /// <summary>
        /// A single 640x360 test card, shared by every channel window.
        /// </summary>
        private static readonly Mat NoSignal = TestCard.Create(640, 360);
        
        private static readonly TimeSpan NoSignalTimeout = TimeSpan.FromSeconds(5);

        private readonly object _syncRoot = new ();
        private readonly Queue<Entry> _results = new (Capacity);

        private sealed record Entry(ImagedFrameResult Frame, Action Release);

        public int ChannelID { get; }

        public string WindowName { get; }

        private readonly Stopwatch _lastActive = Stopwatch.StartNew();

        public ChannelVisualizer(int channelID)
        {
            ChannelID = channelID;
            WindowName = $"Channel #{ChannelID}";
        }

        public void AddResult(ImagedFrameResult result, Action releaseMessage)
        {
            // Restarted on every incoming result, including dropped ones, so the test card appears
            // only after 5 s with no results at all.
            _lastActive.Restart();

            lock (_syncRoot)
            {
                // When the queue is full, the new result is released at once rather than held.
                if (_results.Count < Capacity)
                    _results.Enqueue(new Entry(result, releaseMessage));
                else releaseMessage();
            }
        }

        public void ProcessQueue()
        {
            Cv2.NamedWindow(WindowName);
            DateTime prev = DateTime.MinValue;
            Entry entry;
            TimeSpan timestampDelta;
            int delay;
            int count;
            var drawStopwatch = new Stopwatch();
            for (;;)
            {
                lock (_syncRoot)
                {
                    count = _results.Count;
                    // count is taken before the dequeue, so it includes the entry being shown.
                    entry = count > 0 ?  _results.Dequeue() : null;
                }

                if (entry is { Frame: var result, Release: var release })
                {
                    // The release delegate is tied to this token, which is disposed when the block
                    // ends, whether or not drawing throws.
                    using var token = new DisposableToken(release);

                    drawStopwatch.Restart();

                    timestampDelta = result.Timestamp - prev;
                    prev = result.Timestamp;

                    var originBgr = result.Images.OriginalQualityBgr24;
                    if (originBgr != null) Draw(originBgr);
                    drawStopwatch.Stop();
                    // The wait is the timestamp gap minus drawing time, less 10 ms per queued
                    // result, clamped to 1..100 ms. For example, a 40 ms gap, 5 ms of drawing and
                    // count 3 give 35 - 30 = 5, so delay is 4.
                    var markupDelay = (int)(timestampDelta - drawStopwatch.Elapsed).TotalMilliseconds - count * Capacity;
                    delay = Math.Min(Math.Max(2, markupDelay), 101) - 1;
                }
                else
                {
                    CheckNoSignal();
                    delay = 1;
                }

                // WaitKey also lets HighGUI process window events, which ImShow needs in order to
                // repaint.
                Cv2.WaitKey(delay);
            }

            // ReSharper disable once FunctionNeverReturns
        }

        private void Draw([NotNull] RasterImage img)
        {
            using var mat = CvHelper.ToMat(img);
            Cv2.ImShow(WindowName, mat);
        }

        private void CheckNoSignal()
        {
            if(_lastActive.Elapsed > NoSignalTimeout)
            {
                Cv2.ImShow(WindowName, NoSignal);
            }
        }
    }
}
