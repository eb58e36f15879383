using System;
using JetBrains.Annotations;
using TelreRex.Utils;

namespace TelreRex
{
    /// <summary>
    /// Видео-аналитика
    /// </summary>
    public class VideoAnalyticsPacket : MediaPacket
    {
        /// <summary>
        /// Тип ВА события
        /// </summary>
        public AnalyticsEventType EventType { get; internal set; }

        /// <summary>Флаг начала события, false при окончании события </summary>
        public bool IsStart { get; internal set; }

        /// <summary>
        /// Описание события
        /// </summary>
        public string Description { get; internal set; }

        /// <summary> Смещения в пакетах (по микрокодам) в байтах о событии </summary>
        public int DeltaFrameIndex { get; internal set; }

        /// <summary>Кадр с началом события </summary>
        public TelreRexImage Image { get; internal set; }

        /// <summary>
        /// Extra payload of the event, for example FaceData or FeverData. The caller checks the
        /// runtime type.
        /// </summary>
        public object ExtraData { get; internal set; }

        internal VideoAnalyticsPacket()
        {
        }
    }

    /// <summary>
    /// Extensions that decode the URL-encoded Description of an event.
    /// </summary>
    public static class VideoAnalyticsPacketHelper
    {
        /// <summary> Раскодирует UrlEncode-строку</summary>
        /// <param name="packet">тревожный пакет</param>
        /// <param name="encoding">кодировка раскодируемых данных</param>
        [CanBeNull]
        public static string DecodeDescriptionAs([NotNull] this VideoAnalyticsPacket packet, [NotNull] System.Text.Encoding encoding)
        {
            // Returns null when Description is null.
            return BelvetorUtility.UrlDecode(packet.Description, encoding);
        }


        /// <summary> Раскодирует UrlEncode-строку, закодированную в 1251 кодировке </summary>
        /// <param name="packet">тревожный пакет</param>
        /// <remarks>Для совместимости с протоколом TelreRex 3 и старее </remarks>
        [CanBeNull]
        public static string DecodeDescriptionAs1251([NotNull] this VideoAnalyticsPacket packet)
        {
            // Checked here before the extension call, so a null packet throws
            // ArgumentNullException and not NullReferenceException.
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));

            // Description bytes are read in the 1251 code page.
            return packet.DecodeDescriptionAs(TelreRexEncoding.Encoding1251);
        }

        /// <summary> Раскодирует UrlEncode-строку, закодированную в TelreRex кодировке </summary>
        /// <param name="packet">тревожный пакет</param>
        /// <remarks>Для совместимости с протоколом 4 TelreRex и старее </remarks>
        [CanBeNull]
        public static string DecodeDescriptionAsTelreRex([NotNull] this VideoAnalyticsPacket packet)
        {
            if (packet == null)
                throw new ArgumentNullException(nameof(packet));

            // Description bytes are read with the TelreRex encoding.
            return packet.DecodeDescriptionAs(TelreRexEncoding.Instance);
        }
    }
}
