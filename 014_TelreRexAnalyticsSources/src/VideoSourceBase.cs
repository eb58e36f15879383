/*
 * Serves as the base for video sources. Subclasses supply QueryFrame and Dispose and call the
 * protected helpers as they read frames. UpdateStatistics counts delivered frames and sums the
 * DecodingTime stopwatch. Every five seconds it publishes frame rate, average decode time and
 * source rate into Statistics. UpdateSourceFps tracks how often the source itself delivers frames,
 * and ValidateFrame rejects raster shapes the code does not accept. UniqueLocation can change
 * after construction, and each change raises UniqueLocationChanged.
 */
using System.Diagnostics;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Diagnostic;
using TelreRex.Analytics.Sources;

namespace TelreRex.Analytics.Sources;

    public abstract class VideoSourceBase: IVideoSource
    {
        public abstract VideoFrame QueryFrame();

        [Diagnostic]
        public VideoSourceStatistics Statistics { get; } = new VideoSourceStatistics(StatisticsPeriod);

        protected bool IsDebug { get; init; }

        private int _countFrame;

        private readonly TimeMovingAverage _frameSourceAverage = new TimeMovingAverage(TimeSpan.FromSeconds(1));

        protected readonly Stopwatch StatisticsTime = Stopwatch.StartNew();
        protected readonly Stopwatch DecodingTime   = new Stopwatch();

        private static readonly TimeSpan StatisticsPeriod = TimeSpan.FromSeconds(5);

        public event EventHandler UniqueLocationChanged;

        protected VideoSourceBase(string connectionPoint, string uniqueLocation)
        {
            ConnectionPoint = connectionPoint;
            UniqueLocation  = uniqueLocation;
        }

        /// <summary>
        /// With no separate location, the unique location is the connection point.
        /// </summary>
        protected VideoSourceBase(string connectionPoint): this(connectionPoint, connectionPoint)
        {
        }

        public string ConnectionPoint { get; }
        
        public string UniqueLocation { get; private set; }

        public bool   IsOpen         { get; protected set; }

        public virtual void Configure(VideoSourcePreferences preferences)
        {
        }

        public virtual void ConfigureAutomation(ChannelAutomationSettings channelAutomation)
        {
        }

        public virtual void ConfigurePin(ReactionOnPinStateSettings reactionOnPinState, Action<bool> updateStateAction)
        {
        }

        public virtual void ForceLocation(string location)
        {
            UpdateUniqueLocation(location);
        }

        /// <summary>
        /// The event is raised on every call, even when the location is unchanged.
        /// </summary>
        protected void UpdateUniqueLocation(string location)
        {
            UniqueLocation = location;
            UniqueLocationChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void UpdateStatistics()
        {
            Statistics.CountFrames++;
            _countFrame++;
            double elapsedMilliseconds = StatisticsTime.ElapsedMilliseconds;
            // Once the window has elapsed, 150 frames over 5000 ms give 30.0 fps. With 1500 ms
            // total decoding, each frame averages 10 ms.
            if (elapsedMilliseconds >= Statistics.Milliseconds)
            {
                Statistics.FramesInSecondFractional = _countFrame/(elapsedMilliseconds/1000.0);
                Statistics.FramesInSecond           = (int)Statistics.FramesInSecondFractional;
                Statistics.AverageTimeDecoding      = TimeSpan.FromMilliseconds(DecodingTime.Elapsed.TotalMilliseconds/_countFrame);
                // This replaces the value that UpdateSourceFrameRate set per frame with the
                // one-second moving average rate.
                Statistics.SourceFramesInSecond     = (int)_frameSourceAverage.GetRateValue();

                // The log fires only when the average decode time in the window exceeds 500 ms.
                if (Statistics.AverageTimeDecoding > TimeSpan.FromMilliseconds(500))
                {
                    Logger?.LogInformation("Long decoding: {period}, {frames}", DecodingTime.Elapsed.TotalMilliseconds, _countFrame);
                }

                // The counter and both stopwatches restart, so each window is measured on its own.
                _countFrame = 0;

                StatisticsTime.Restart();
                DecodingTime.Reset();
            }
        }

        protected void UpdateSourceFps()
        {
            int period = _frameSourceAverage.Update(DateTime.Now);
            UpdateSourceFrameRate(period);
        }

        private void UpdateSourceFrameRate(int period)
        {
            // The period is treated as milliseconds between frames, so 40 gives 25 fps. Zero or
            // less gives 0 and avoids the division.
            Statistics.SourceFramesInSecond = period > 0 ? 1000 /period : 0;
        }

        protected bool ValidateFrame(RasterImage decompressed)
        {
            // Odd widths or heights fail, and so does a first-plane stride that is not a multiple
            // of 16, such as 1000.
            if (decompressed.Width%2 != 0 || decompressed.Height%2 != 0) return false;

            if (decompressed.Stride0%16 != 0) return false;

            // The integer division needs width at least equal to height, so 640x480 passes and
            // 480x640 fails.
            return decompressed.Width/decompressed.Height > 0;
        }

        /// <summary>
        /// It may be unset, which is why the statistics code calls it with ?.
        /// </summary>
        public virtual ILogger Logger { get; set; }

        public abstract void Dispose();
    }
