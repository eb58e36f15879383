using System.Drawing;

namespace TelreRex
{
    /// <summary>
    /// Показания датчика лиц
    /// </summary>
    public class FaceData
    {
        /// <summary>
        /// Идентификатор лица
        /// </summary>
        public int ObjectID { get; internal set; }

        /// <summary>
        /// Достоверность распознавания в процентах( от 0 до 100)
        /// </summary>
        public int Confidence { get; internal set; }

        /// <summary>
        /// Прямоугольник с координатами лица
        /// </summary>
        public Rectangle BoundingBox { get; internal set; }

        /// <summary>
        /// Изображение лица
        /// </summary>
        public byte[] Image { get; internal set; }
    }
}
