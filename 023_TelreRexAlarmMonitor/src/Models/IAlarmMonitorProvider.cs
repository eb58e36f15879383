using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Services;

namespace TelreRex.AlarmMonitor.Models
{
    /// <summary>
    /// Интерфейс поставщик монитора тревог
    /// </summary>
    public interface IAlarmMonitorProvider
    {
        /// <summary>
        /// Сработавшие каналы
        /// </summary>
        ReadOnlyObservableCollection<AlarmChannel> AlarmChannels
        {
            // Read-only for consumers: channels are added and removed only through the monitor.
            get;
        }
    }
}
