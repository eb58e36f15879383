/*
 * An H265 delta frame. isBlock is negated here and again in H26XDeltaFrameBlock, so IsSingleDelta
 * ends up equal to isBlock.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class H265DeltaFrameBlock : H26XDeltaFrameBlock
    {
        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.H265;

        public H265DeltaFrameBlock([NotNull] byte[] data, bool isSubstream, bool isBlock)
            : base(data, isSubstream, !isBlock)
        {
        }
    }
}
