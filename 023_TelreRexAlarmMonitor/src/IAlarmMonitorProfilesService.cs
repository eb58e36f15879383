using System.Collections.ObjectModel;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client.SDK;
using TelreRex.Client.Services;

namespace TelreRex.AlarmMonitor
{
    /// <summary>
    /// Интерфейс служба профилей для видеонаблюдения
    /// </summary>
    public interface IAlarmMonitorProfilesService
    {
        /// <summary>
        /// Все доступные профили
        /// </summary>
        ObservableCollection<AlarmMonitorProfile> Profiles
        {
            // The collection is observable so views can follow profiles being added or removed
            // without reloading.
            get;
        }

        /// <summary>
        /// Ищет профиль по ИД, возвращает null, если не найден
        /// </summary>
        /// <param name="profileID">ИД профиля</param>
        /// <returns>Искомый профиль</returns>
        AlarmMonitorProfile FindProfileByID(string profileID);
    }
}
