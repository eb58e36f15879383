using System;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.Models
{
    /// <summary>
    /// Интерфейс монитора тревог
    /// </summary>
    public interface IAlarmMonitor : IAlarmMonitorProvider
    {
        /// <summary>
        /// Тревожит канал
        /// </summary>
        /// <param name="marker">Тревожимый канал</param>
        /// <param name="ev">Событие</param>
        /// <param name="forATime">Продолжительность тревоги</param>
        void Alarm(Marker marker, MarkerEvent ev, TimeSpan forATime);

        /// <summary>
        /// Скрывает канал
        /// </summary>
        /// <param name="marker">Канал</param>
        void Hide(Marker marker);

        /// <summary>
        /// Скрывает все тревожащие каналы
        /// </summary>
        void HideAll();

        /// <summary>
        /// Информация о событии изменилась, необходимо переконфигурировать всю логику
        /// </summary>
        event Action<AnalyticsEvent> EventChanging;
    }
}
