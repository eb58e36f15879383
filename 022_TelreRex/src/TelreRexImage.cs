using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// Видеокадр
    /// </summary>
    public class TelreRexImage : MediaPacket
    {
        /// <summary> Инвертированные цвета </summary>
        public bool IsInvertedColors { get; internal set; }

        /// <summary> Ключевой кадр </summary>
        public bool IsKeyFrame { get; internal set; }

        /// <summary> Подпоток </summary>
        public bool IsSubstream { get; internal set; }

        /// <summary>
        /// Set internally and not exposed to clients.
        /// </summary>
        internal bool FromDeltaConnection { get; set; }

        /// <summary>
        /// Raw flag kept from the protocol, internal only.
        /// </summary>
        internal byte DeltaFrameFlag { get; set; }

        /// <summary>
        /// Тип кодека образа
        /// </summary>
        public ImageCodecType ImageCodecType { get; internal set; }

        internal TelreRexImage()
        {
        }
    }
}
