/*
 * An old-format Dahua delta frame whose inverted-colours flag comes from the caller rather than
 * from the data.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal class DahuaOldDeltaFrameBlock : DahuaOldFrameBlock
    {
        public override bool IsKeyFrame { get; }
        public override bool IsInvertedColors { get; }

        public DahuaOldDeltaFrameBlock([NotNull] byte[] data, bool isInverted)
            : base(data)
        {
            IsInvertedColors = isInverted;
        }
    }
}
