using System;
using System.ComponentModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents
{
    /// <summary>
    /// Тип события видеоустройства, по которому профиль показывает панель
    /// </summary>
    public interface IVideoPanelDeviceEventType : IEquatable<IVideoPanelDeviceEventType>, INotifyPropertyChanged
    {
        /// <summary>
        /// Тип события
        /// </summary>
        Type EventType { get; }

        /// <summary>
        /// Название типа события
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Возвращает <b>true</b>, если событие соответствует типу события
        /// </summary>
        bool Matches(MarkerEvent markerEvent);

        /// <summary>
        /// Создает копию типа события
        /// </summary>
        IVideoPanelDeviceEventType Clone();
    }
}
