using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Профили виджетов видеопанелей в настройках пользователя: читаются при создании, пишутся перед
    /// каждым сохранением настроек
    /// </summary>
    public sealed class VideoPanelProfilesService : IVideoPanelProfilesService, IDisposable
    {
        private const string SectionName = "VideoPanelProfiles";

        private ISettingsStorage SettingsStorage { get; }

        public ObservableCollection<VideoPanelProfile> Profiles { get; }

        public VideoPanelProfilesService(IUserSettingsStorage settingsStorage)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            Profiles = new ObservableCollection<VideoPanelProfile>(
                SettingsStorage.Deserialize<VideoPanelProfile[]>(SectionName, () => []));
            SettingsStorage.BeforeSave += SettingsStorageOnBeforeSave;
        }

        public VideoPanelProfile FindProfileByID(string profileID) =>
            Profiles.FirstOrDefault(x => x.ProfileID == profileID);

        public void CheckProfiles(IEnumerable<Workspace> workspaces)
        {
            var widgetIDs = workspaces.SelectMany(x => x.Widgets).OfType<VideoPanelWidget>().Select(x => x.ID).ToHashSet();
            foreach (var profile in Profiles.Where(x => !widgetIDs.Contains(x.ProfileID)).ToList())
                Profiles.Remove(profile);
        }

        private void SettingsStorageOnBeforeSave(object sender, EventArgs e) =>
            SettingsStorage.Serialize(Profiles.ToArray(), SectionName);

        public void Dispose() => SettingsStorage.BeforeSave -= SettingsStorageOnBeforeSave;
    }
}
