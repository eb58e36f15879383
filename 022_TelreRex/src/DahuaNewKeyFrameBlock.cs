/*
 * A Dahua key frame is passed on whole as one chunk, unlike the delta block, which splits at start
 * codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class DahuaNewKeyFrameBlock : DahuaNewFrameBlock
    {
        public override bool IsKeyFrame { get; } = true;

        public DahuaNewKeyFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }

        /// <summary>
        /// Calls to this method compile in only when DEBUG is defined. It repeats the delta block's
        /// start-code classification on a slice and returns nothing.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DebugCheck(ArraySegment<byte> slice)
        {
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
                    indices.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
