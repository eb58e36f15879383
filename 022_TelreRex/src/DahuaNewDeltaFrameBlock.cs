/*
 * Splits a Dahua delta frame into pieces at each four-byte start code whose next byte has 5 or 1
 * in its low five bits (the H.264 NAL unit type); every other start code is ignored.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class DahuaNewDeltaFrameBlock : DahuaNewFrameBlock
    {
        public override bool IsKeyFrame { get; }

        public DahuaNewDeltaFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            var slice = ImageData;
            var indices = AllIndices(slice);

            var types5 = 0;
            var types1 = 0;
            for (var i = 0; i < indices.Count; i++)
            {
                var index = indices[i];
                var type = index + 4 < slice.End() ? slice.Array[index + 4] & 0x1F : -1;
                if (type == 5)
                    types5++;
                else if (type == 1)
                    types1++;
                else
                {
                    // A dropped index stops being a split point, so its bytes stay inside the
                    // preceding chunk.
                    indices.RemoveAt(i);
                    i--;
                }
            }

            var chunks = new List<ArraySegment<byte>>();
            // The segment end closes the last chunk. Bytes before the first kept start code are
            // discarded, and with no kept start codes the result is empty.
            indices.Add(slice.End());
            for (var i = 1; i < indices.Count; i++)
            {
                var start = indices[i - 1];
                var end = indices[i];
                chunks.Add(new ArraySegment<byte>(slice.Array, start, end - start));
            }

            return chunks;
        }
    }
}
