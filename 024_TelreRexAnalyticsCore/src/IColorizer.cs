using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Представляет средство для преобразования двухмерной матрицы float-значений в растровое изображение.
    /// </summary>
    public interface IColorizer
    {
        /// <summary>
        /// Converts the float matrix to a BGR 24-bit raster image.
        /// </summary>
        RasterImage ToBgr24Image(FloatMatrix floatMatrix);

        /// <summary>
        /// Converts one value to a single color, returned as separate channel bytes.
        /// </summary>
        void ToColor(float value, out Byte r, out Byte g, out Byte b);
    }
}
