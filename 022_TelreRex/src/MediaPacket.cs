using System;

namespace TelreRex
{
    /// <summary>
    /// Медиа пакет
    /// </summary>
    public abstract class MediaPacket
    {
        /// <summary> Идентификатор в рамках плеера запросившего данные </summary>
        /// <remarks>-1 если событие предзагружаемое </remarks>
        public int PlayerSequenceID { get; internal set; }

        /// <summary> Адрес ключевого кадра </summary>
        public int KeyFrameIdx { get; internal set; }
        
        /// <summary> Идентификатор ссылающегося канала </summary>
        public int ChannelID { get; internal set; }

        /// <summary> Идентификатор ссылающегося подканала </summary>
        public int SubChannelID { get; internal set; }

        /// <summary> Сигнал тревоги </summary>
        public AlarmType Alarm { get; internal set; }

        // Внимание!
        // У архивных кадров в этом поле упаковано смещение от начала архива, в секундах
        // У потоковых кадров - упаковано поле fps*1000
        internal byte FpsOrArchiveOffset { get; set; }

        /// <summary> Время получения с сервера </summary>
        public DateTime Timestamp { get; internal set; }

        /// <summary> Время сервера оригинальное при получении из файла </summary>
        internal DateTime InitialTimestamp { get; set; }

        /// <summary> Корректировка времени </summary>
        internal TimeSpan InitialCorrection { get; set; }

        /// <summary> Данные пакета </summary>
        public ArraySegment<byte> Data { get; internal set; }
    }
}
