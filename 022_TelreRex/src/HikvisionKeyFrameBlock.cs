/*
 * A Hikvision key frame, passed on unsplit as a single chunk, with IsKeyFrame true and no time
 * correction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class HikvisionKeyFrameBlock : HikvisionFrameBlock
    {
        public override bool IsKeyFrame { get; } = true;

        public HikvisionKeyFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }
    }
}
