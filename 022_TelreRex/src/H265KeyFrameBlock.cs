/*
 * An H265 key frame, main or substream, that is never single-delta. It passes its image data on as
 * one chunk and keeps the base zero time correction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class H265KeyFrameBlock : H26XFrameBlock
    {
        public override bool IsKeyFrame { get; } = true;
        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.H265;

        public H265KeyFrameBlock([NotNull] byte[] data, bool isSubstream)
            : base(data, isSubstream, false)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }
    }
}
