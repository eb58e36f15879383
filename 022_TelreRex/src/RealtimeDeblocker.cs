/*
 * Adjusts live image timestamps by adding a correction from one of two smoothers, one for
 * substream images and one for main-stream images. CreateNew builds it with a pair of
 * FloatCorrector, and CreateOld with a pair of KeySmoother. Before each image is corrected,
 * CheckReset resets both smoothers when delta frames switch between single-delta and other
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class RealtimeDeblocker : IDeblocker
    {
        private bool? _fromDeltaConnection;

        private readonly ISmoother _mainSmoother;
        private readonly ISmoother _subSmoother;

        public static RealtimeDeblocker CreateNew()
        {
            return new RealtimeDeblocker(new FloatCorrector(), new FloatCorrector());
        }

        public static RealtimeDeblocker CreateOld()
        {
            return new RealtimeDeblocker(new KeySmoother(), new KeySmoother());
        }

        private RealtimeDeblocker([NotNull] ISmoother mainSmoother, [NotNull] ISmoother subSmoother)
        {
            _mainSmoother = mainSmoother ?? throw new ArgumentNullException(nameof(mainSmoother));
            _subSmoother = subSmoother ?? throw new ArgumentNullException(nameof(subSmoother));
        }

        public void Process([NotNull] IReadOnlyList<TelreRexImage> images, TelreRexStreamStatistics streamStatistics)
        {
            for (var i = 0; i < images.Count; i++)
            {
                var image = images[i];
                CheckReset(image);

                var correction = GetCorrection(image, i, images.Count, streamStatistics);
                image.Timestamp = image.Timestamp + correction;
            }
        }

        private void CheckReset([NotNull] TelreRexImage image)
        {
            if (!image.IsKeyFrame)
            {
                // Key frames never trigger a reset. The first delta only records its flag, and a
                // later delta with a different FromDeltaConnection resets both smoothers before
                // its own correction.
                if (_fromDeltaConnection != null && _fromDeltaConnection != image.FromDeltaConnection)
                {
                    Reset();
                }
                _fromDeltaConnection = image.FromDeltaConnection;
            }
        }

        [Conditional("DEBUG")]
        private static void DebugCheck(TelreRexImage image, int idx, int count)
        {
        }

        private TimeSpan GetCorrection(TelreRexImage image, int idx, int count, [CanBeNull] TelreRexStreamStatistics streamStatistics)
        {
            var isSub = image.IsSubstream;
            // Main and substream images are kept apart, so each smoother is fed only one stream's
            // images.
            var smoother = isSub ? _subSmoother : _mainSmoother;
            var fps = image.FpsOrArchiveOffset;
            var isKeyFrame = image.IsKeyFrame;
            var keyFrameIndex = image.KeyFrameIdx;
            var initialTimestamp = image.InitialTimestamp;
            // The smoother is fed the unchanged InitialTimestamp, plus the statistics' FPS when
            // statistics are given, or else the image's own FpsOrArchiveOffset.
            return smoother.Process(initialTimestamp, isKeyFrame, keyFrameIndex, streamStatistics != null ? streamStatistics.FPS : fps);
        }

        public void Reset()
        {
            _mainSmoother.Reset();
            _subSmoother.Reset();
        }
    }
}
