/*
 * Base for H264 and H265 blocks. It holds the substream and single-delta flags set by the
 * constructor, which TelreRexImageBlock copies into every image as IsSubstream and
 * FromDeltaConnection. Two DEBUG-only helpers classify the four-byte start codes in a slice.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    internal abstract class H26XFrameBlock : TelreRexImageBlock
    {
        private static readonly byte[] H264Pattern = {0x00, 0x00, 0x00, 0x01};

        public override bool IsSubstream { get; }
        public override bool IsSingleDelta { get; }

        protected H26XFrameBlock([NotNull] byte[] data, bool isSubstream, bool isSingleDelta)
            : base(data)
        {
            IsSubstream = isSubstream;
            IsSingleDelta = isSingleDelta;
        }

        /// <summary>
        /// Calls compile in only when DEBUG is defined. A start code is kept and counted by type
        /// when the low five bits of its next byte are 5 or 1. Others are removed from the list,
        /// including a start code with no next byte in the slice.
        /// </summary>
        [Conditional("DEBUG")]
        protected static void DebugKeySliceCheck(ArraySegment<byte> slice)
        {
            var indices = ArrayScanner.AllIndicesOf(slice, H264Pattern);
            int types5 = 0, types1 = 0;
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

        /// <summary>
        /// Uses the same classification as DebugKeySliceCheck, and is likewise compiled in only
        /// under DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        protected static void DebugDeltaSliceCheck(ArraySegment<byte> slice)
        {
            var indices = ArrayScanner.AllIndicesOf(slice, H264Pattern);
            int types5 = 0, types1 = 0;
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
