/*
 * Base for Hikvision frame blocks; it fixes the codec to Hikvision and leaves the key-frame flag
 * and slicing to subclasses.
 */
using JetBrains.Annotations;

namespace TelreRex
{
    internal abstract class HikvisionFrameBlock : TelreRexImageBlock
    {
        public override ImageCodecType ImageCodecType { get; } = ImageCodecType.Hikvision;

        protected HikvisionFrameBlock([NotNull] byte[] data)
            : base(data)
        {
        }
    }
}
