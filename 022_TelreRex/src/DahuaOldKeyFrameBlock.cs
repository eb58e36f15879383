/*
 * An old-format Dahua key frame; ImagePacketProcessor also records its inverted flag for the delta
 * frames that follow.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class DahuaOldKeyFrameBlock : DahuaOldFrameBlock
    {
        public override bool IsInvertedColors { get; }
        public override bool IsKeyFrame { get; } = true;

        public DahuaOldKeyFrameBlock([NotNull] byte[] data, bool isInverted)
            : base(data)
        {
            IsInvertedColors = isInverted;
        }
    }
}
