/*
 * Carries a float temperature, a nullable face-mask flag, a face rectangle and image bytes, all
 * settable only inside this assembly.
 */
using System.Drawing;

namespace TelreRex
{
    public class FeverData
    {
        public float Temperature { get; internal set; }
        public bool? HasFaceMask { get; internal set; }
        /// <summary>
        /// Прямоугольник лица
        /// </summary>
        public RectangleF BoundingBox { get; internal set; }

        /// <summary>
        /// Картинка
        /// </summary>
        public byte[] Image { get; internal set; }
    }
}
