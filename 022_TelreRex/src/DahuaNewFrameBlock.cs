/*
 * Base for the newer Dahua frame blocks: it fixes the codec to H264 and shares one start-code
 * search.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    internal abstract class DahuaNewFrameBlock : TelreRexImageBlock
    {
        private static readonly byte[] H264Pattern = {0x00, 0x00, 0x00, 0x01};

        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.H264;

        public DahuaNewFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Callers use the returned positions as indexes into the whole backing array, not as
        /// offsets within the segment.
        /// </summary>
        protected static List<int> AllIndices(ArraySegment<byte> slice)
        {
            return ArrayScanner.AllIndicesOf(slice, H264Pattern);
        }
    }
}
