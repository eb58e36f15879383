using System.Collections.ObjectModel;
using TelreRex.AlarmMonitor.Profile;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor
{
    /// <summary>
    /// Профили монитора тревог в настройках пользователя: читаются при создании, пишутся перед
    /// каждым сохранением настроек
    /// </summary>
    public sealed class AlarmMonitorProfilesService : IAlarmMonitorProfilesService, IDisposable
    {
        private const string SectionName = "AlarmMonitorProfiles";

        private ISettingsStorage SettingsStorage { get; }

        public ObservableCollection<AlarmMonitorProfile> Profiles { get; }

        public AlarmMonitorProfilesService(IUserSettingsStorage settingsStorage)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            Profiles = new ObservableCollection<AlarmMonitorProfile>(
                SettingsStorage.Deserialize<AlarmMonitorProfile[]>(SectionName, () => []));
            SettingsStorage.BeforeSave += SettingsStorageOnBeforeSave;
        }

        public AlarmMonitorProfile FindProfileByID(string profileID) =>
            Profiles.FirstOrDefault(x => x.ProfileID == profileID);

        private void SettingsStorageOnBeforeSave(object sender, EventArgs e) =>
            SettingsStorage.Serialize(Profiles.ToArray(), SectionName);

        public void Dispose() => SettingsStorage.BeforeSave -= SettingsStorageOnBeforeSave;
    }
}
