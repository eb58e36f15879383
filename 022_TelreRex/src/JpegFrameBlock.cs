/*
 * A JPEG picture treated as a key frame with codec Mjpeg and passed on as one chunk; its
 * DEBUG-only check has an empty body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class JpegFrameBlock : TelreRexImageBlock
    {
        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.Mjpeg;
        public override bool IsKeyFrame { get; } = true;

        public JpegFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }

        [Conditional("DEBUG")]
        private static void DebugSliceCheck(ArraySegment<byte> slice)
        {
        }
    }
}
