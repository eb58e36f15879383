using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Вспомогательный класс для событий видеоаналитики
    /// </summary>
    public static class AlarmMonitorHelper
    {
        /// <summary>
        /// Возвращает тип события для видеоаналитики
        /// </summary>
        /// <param name="analyticsModule">Модулем видеоаналитики</param>
        /// <returns>Тип события</returns>
        public static IReadOnlyList<IAlarmMonitorDeviceEventType> GetAlarmMonitorChannelEvents(this AnalyticsModule analyticsModule)
        {
            // Only the module's event types that implement the alarm monitor interface are
            // returned; the others are dropped.
            return AssemblyHelper.GetInstancesByGenericTypes<IAlarmMonitorDeviceEventType>(analyticsModule.GetAnalyticsEventTypes());
        }

        /// <summary>
        /// Возвращает типы событий всех указанных модулей видеоаналитики
        /// </summary>
        /// <param name="analyticsModules">Модули видеоаналитики</param>
        /// <returns>Типы событий</returns>
        public static List<IAlarmMonitorDeviceEventType> GetSuitableEventTypes(this IReadOnlyList<AnalyticsModule> analyticsModules)
        {
            // Results are concatenated in module order without removing duplicates, so two modules
            // with the same event type give two entries.
            return analyticsModules.SelectMany(m => m.GetAlarmMonitorChannelEvents()).ToList();
        }
    }
}
