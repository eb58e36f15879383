using System;
using System.ComponentModel;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK.Events;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Тип события на устройстве монитора тревог
    /// </summary>
    public interface IAlarmMonitorDeviceEventType : IEquatable<IAlarmMonitorDeviceEventType>, INotifyPropertyChanged
    {
        /// <summary>
        /// Тип события
        /// </summary>
        Type EventType
        {
            get;
        }

        /// <summary>
        /// Название причины сработки параметра
        /// </summary>
        string Name
        {
            // Shown to the user as the reason the alarm fired; implementations may return a
            // localized string.
            get;
        }

        /// <summary>
        /// Возвращает <b>true</b>, если событие соответствуют типу события
        /// </summary>
        /// <param name="markerEvent">Событие</param>
        /// <returns><b>true</b>, если событие подходит по типу, иначе <b>false</b></returns>
        bool Matches(MarkerEvent markerEvent);

        /// <summary>
        /// Создает копию типа события
        /// </summary>
        /// <returns>Копия типа события</returns>
        IAlarmMonitorDeviceEventType Clone();
    }
}
