using OpenCvSharp;

namespace TelreRex.Analytics.Sources.Visualizer
{
    /// <summary>
    /// Cоставляет картинку в виде цветных прямоугольников - отображает слово "NO SIGNAL".
    /// </summary>
    internal static class TestCard{
        /// <summary>
        /// Создаёт изображение
        /// </summary>
        /// <param name="width">ширина</param>
        /// <param name="height">длина</param>
        /// <returns>изображение в виде матрицы</returns>
        public static Mat Create(int width, int height){
            // FromRgb takes red, green, blue, so these are the usual colour bars from grey to
            // black.
            var rects = new Scalar[] {
                Scalar.FromRgb(204, 204, 204), // N
                Scalar.FromRgb(204, 204, 0),   // O

                Scalar.FromRgb(0, 204, 204),   // S
                Scalar.FromRgb(0, 204, 0),     // I

                Scalar.FromRgb(204, 0, 204),   // G
                Scalar.FromRgb(204, 0, 0),     // N

                Scalar.FromRgb(0, 0, 204),     // A
                Scalar.FromRgb(0, 0, 0),       // L

        };
            // The Mat is not cleared; integer division can leave columns at the right edge
            // undrawn, e.g. 645 / 8 = 80 leaves 5 pixels.
            var mat = new Mat(height, width, MatType.CV_8UC3);
            for (var i = 0; i < rects.Length; i++)
            {
                // Thickness -1 fills each bar.
                Cv2.Rectangle(mat, new Point(i * (width / rects.Length), 0), 
                    new Point((i + 1) * (width / rects.Length), height), rects[i], -1);
            }
            return mat;
        }
    }
}
