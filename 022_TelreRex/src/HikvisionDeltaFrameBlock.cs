/*
 * A Hikvision delta frame, passed on unsplit as a single chunk, with IsKeyFrame left false and no
 * time correction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    internal class HikvisionDeltaFrameBlock : HikvisionFrameBlock
    {
        public override bool IsKeyFrame { get; }

        public HikvisionDeltaFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }

        protected override IReadOnlyList<ArraySegment<byte>> Slice()
        {
            return new[] {ImageData};
        }
    }
}
