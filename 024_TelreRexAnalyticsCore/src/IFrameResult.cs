using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Результат обработки кадра, факт подмены изображения также находится в этом объекте, подмененный кадр неотличим от обычного
    /// за исключением поля IsTest.
    /// </summary>
    public interface IFrameResult
    {
        /// <summary>
        /// Идентификатор канала, от которого получен результат.
        /// Определяемое целым положительным числом значение.
        /// </summary>
        int ChannelID { get; }

        /// <summary>
        /// Если истина, то данные были получены от камеры-имитатора, которая выдает запрограммированный контент.
        /// </summary>
        bool IsTest { get; }

        /// <summary>
        /// Реальное время оборудования, на котором выполняется обработка, полученное на момент обработки кадра.
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        ///  Описание отслеживаемых объектов, полученных в том же кадре.
        /// </summary>
        IReadOnlyList<AnalyticsObject> Objects { get; }

        /// <summary>
        /// Описание результатов обнаружения событий.
        /// </summary>
        IReadOnlyList<AnalyticsEvent> Events { get; }

        /// <summary>
        /// Finds the object in this frame's Objects that the event refers to.
        /// </summary>
        AnalyticsObject FindRelatedObject(ObjectRelatedEvent ev);
    }
}
