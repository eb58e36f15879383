/*
 * Rewrites the timestamps of a run of archive images. Each image first gets its archive offset
 * (FpsOrArchiveOffset × 40 ms) plus its own InitialCorrection added to Timestamp. If the run holds
 * any delta frame, those results are replaced: timestamps are spread evenly from each image's
 * InitialTimestamp, using the last image's shift as the total. Reset has no state to clear.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class ArchiveDeblocker : IDeblocker
    {
        public static ArchiveDeblocker CreateNew()
        {
            return new ArchiveDeblocker();
        }

        private ArchiveDeblocker()
        {
        }

        public void Process([NotNull] IReadOnlyList<TelreRexImage> images, [NotNull] TelreRexStreamStatistics streamStatistics)
        {
            var hasDeltas = false;
            for (var i = 0; i < images.Count; i++)
            {
                var image = images[i];
                var correction = GetCorrection(image, i, images.Count);
                image.Timestamp = image.Timestamp + correction;
                hasDeltas |= !image.IsKeyFrame;
            }

            if (hasDeltas)
            {
                var count = images.Count;
                var last = images[count - 1];
                var offset = last.FpsOrArchiveOffset * 40;
                // Example: four images whose last has offset byte 2 (80 ms) and now sits 180 ms
                // past its InitialTimestamp. The difference is 100 ms and the step is 25 ms, so
                // the images land at +105, +130, +155 and +180 ms, and the last keeps its shift.
                var initialDifference = (last.Timestamp - last.InitialTimestamp).TotalMilliseconds - offset;
                var step = initialDifference / count;
                var correction = (double) offset;
                foreach (var image in images)
                {
                    correction += step;
                    image.Timestamp = image.InitialTimestamp + TimeSpan.FromMilliseconds(correction);
                }
            }
        }

        private static TimeSpan GetCorrection(TelreRexImage image, int idx, int count)
        {
            var initialCorrection = image.InitialCorrection;
            var fpsOrArchive = image.FpsOrArchiveOffset;
            var archiveCorrection = TimeSpan.FromMilliseconds(fpsOrArchive * 40);
            return archiveCorrection + initialCorrection;
        }

        public void Reset()
        {
        }
    }
}
