/*
 * An H264 delta frame. isBlock is negated here and again in H26XDeltaFrameBlock, so IsSingleDelta
 * ends up equal to isBlock.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class H264DeltaFrameBlock : H26XDeltaFrameBlock
    {
        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.H264;

        public H264DeltaFrameBlock([NotNull] byte[] data, bool isSubstream, bool isBlock)
            : base(data, isSubstream, !isBlock)
        {
        }
    }
}
