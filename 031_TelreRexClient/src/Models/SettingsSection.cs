/*
 * Binds one named section of a settings storage to a data provider. Save serializes whatever the
 * provider returns under the section name. The constructor hooks Save to the storage's BeforeSave
 * event, so it runs on every storage save until Dispose unhooks it.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class SettingsSection<T> : IDisposable
    {
        private ISettingsStorage SettingsStorage { get; }

        private string SectionName { get; }

        private Func<T> GetSectionData { get; }

        public SettingsSection(ISettingsStorage settingsStorage, string sectionName, Func<T> getSectionData)
        {
            SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            SectionName = sectionName ?? throw new ArgumentNullException(nameof(sectionName));
            GetSectionData = getSectionData ?? throw new ArgumentNullException(nameof(getSectionData));
            this.SettingsStorage.BeforeSave += OnBeforeSave;
        }

        public T Deserialize(Func<T> fallbackValueFactory)
        {
            return SettingsStorage.Deserialize<T>(SectionName, fallbackValueFactory);
        }

        public void Save()
        {
            // The provider is called at save time, so the data written is current rather than a
            // value captured at construction.
            var sample = GetSectionData();
            this.SettingsStorage.Serialize(sample, SectionName);
        }

        private void OnBeforeSave(object sender, EventArgs args)
        {
            Save();
        }

        public void Dispose()
        {
            this.SettingsStorage.BeforeSave -= OnBeforeSave;
        }
    }
}
