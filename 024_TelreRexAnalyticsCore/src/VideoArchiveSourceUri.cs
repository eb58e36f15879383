using System;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Видео-источник, с поддержкой формата ссылки для получения видео с архива.
    /// </summary>
    public class VideoArchiveSourceUri : VideoSourceUri
    {
        /// <summary>
        /// Начало диапазона записей видео с камер.
        /// </summary>
        public DateTime StartTime { get; }

        /// <summary>
        /// Конец диапазона записей видео с камер.
        /// </summary>
        public DateTime EndTime { get; }

        /// <summary>
        /// Конструктор на основе Uri адреса.
        /// </summary>
        /// <param name="uri">Адрес видео-источника.</param>
        /// <param name="defaultPort">Порт по умолчанию. Если ссылка <paramref name="uri"/> не содержит явного порта и
        /// задано значение больше 0, данное значение будет присвоено в значение порта.</param>
        public VideoArchiveSourceUri([NotNull] Uri uri, ushort defaultPort = 0)
            : base(uri, defaultPort)
        {
            // Принципиально, что объект Uri engine-а автоматически 'декодирует' параметры запроса.
            StartTime = uri.ReadDateTime("starttime", DateTime.MinValue);
            // Missing parameters leave the range open: no starttime gives DateTime.MinValue, and
            // no endtime gives DateTime.MaxValue, so a link with neither covers the whole archive.
            EndTime = uri.ReadDateTime("endtime", DateTime.MaxValue);
        }
    }
}
