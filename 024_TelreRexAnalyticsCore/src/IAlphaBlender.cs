/*
 * Blends overlay into original within rectangle dest, using an alpha array.
 */
using System.Drawing;

namespace TelreRex.Analytics.Core
{
    public interface IAlphaBlender
    {
        void AlphaBlending(RasterImage original, RasterImage overlay, UnmanagedArray alpha, Rectangle dest);
    }
}
