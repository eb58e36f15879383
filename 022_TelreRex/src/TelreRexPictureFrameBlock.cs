/*
 * A key frame passed on as one chunk. Its ImageCodecType is never assigned, so it keeps the enum's
 * default value.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class TelreRexPictureFrameBlock : TelreRexImageBlock
    {
        public override ImageCodecType ImageCodecType { get; }
        public override bool IsKeyFrame { get; } = true;

        public TelreRexPictureFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }
    }
}
