using System;

namespace TelreRex
{
    /// <summary> Пакет с аудио данными </summary>
    internal class TelreRexAudioPacket : TelreRexMessage
    {
        /// <summary> Адрес ключевого кадра </summary>
        public int KeyFrameIdx { get; internal set; }

        /// <summary> Идентификатор канала </summary>
        public byte ChannelID { get; internal set; }

        /// <summary> Идентификатор суб-канала </summary>
        public byte SubChannelID { get; internal set; }

        /// <summary> Частота записанного аудио </summary>
        public int SampleRate { get; internal set; }

        /// <summary> fps*1000 для потока или смещение от начала архива </summary>
        internal byte FpsOrArchiveOffset { get; set; }

        /// <summary>
        /// Codec of the audio in Data.
        /// </summary>
        public AudioCodecType AudioCodecType { get; internal set; }

        /// <summary> Время получения с сервера </summary>
        public DateTime Timestamp { get; internal set; }

        /// <summary> Аудио данные </summary>
        public ArraySegment<byte> Data { get; internal set; }

        /// <summary>
        /// Audio packets must be confirmed to the server after they are received.
        /// </summary>
        internal override bool ShouldBeConfirmed { get; } = true;

        internal TelreRexAudioPacket()
        {
        }
    }
}
