/*
 * Persists the archive mode layout. ArchiveModeSettings is the data-contract shape stored in user
 * settings under its own type name. GlobalArchiveModel loads it once, repairs it, and exposes the
 * panels, selected index and device list width for binding. Loading falls back to the default
 * archive panels when none are stored, and to index 0 when the stored index is out of range. The
 * model writes a fresh snapshot back each time the storage is about to save, and again on Dispose.
 */
using System;
using System.Collections.Generic;
using TelreRex.Client.SDK;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TelreRex.Client.Models.GlobalArchive
{
    [DataContract(Namespace = "", Name = "ArchiveModeSettings")]
    [Enterprise]
    public class ArchiveModeSettings
    {
        [DataMember(Name = "Views")]
        public List<VideoPanel> Views { get; set; }

        [DataMember(Name = "SelectedViewIndex")]
        public int SelectedViewIndex { get; set; }

        /// <summary>
        /// The private field carries the DataMember, so the width is stored under this name.
        /// </summary>
        [DataMember(Name = "DeviceListWidth")]
        private double _deviceListWidth = 300;

        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => _deviceListWidth = value;
        }

        public ArchiveModeSettings()
        {
            Views = new List<VideoPanel>();
        }

        /// <summary>
        /// DataContractSerializer runs neither field initializers nor the constructor, so a missing
        /// width arrives as 0; this resets 0 or NaN to 300.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            const double emptyWidth = 300;
            // Only zero counts as empty here; negative widths are kept as stored.
            if (double.IsNaN(DeviceListWidth) || Math.Abs(DeviceListWidth) < double.Epsilon)
            {
                DeviceListWidth = emptyWidth;
            }
        }
    }

    public class GlobalArchiveModel : NotifyObject, IDisposable
    {
        private const string SectionName = nameof(ArchiveModeSettings);

        public int SelectedViewIndex
        {
            get => _selectedViewIndex;
            // Private setter: the value is set only from the loaded settings, and Save writes that
            // same value back.
            private set => SetProperty(ref _selectedViewIndex, value);
        }
        private int _selectedViewIndex;

        public ObservableCollection<VideoPanel> Views { get; }

        public double DeviceListWidth
        {
            get => _deviceListWidth;
            set => SetProperty(ref _deviceListWidth, value);
        }

        private double _deviceListWidth;

        private IUserSettingsStorage UserSettingsStorage { get; }

        public GlobalArchiveModel(IUserSettingsStorage userSettingsStorage)
        {
            UserSettingsStorage = userSettingsStorage ?? throw new ArgumentNullException(nameof(userSettingsStorage));
            UserSettingsStorage.BeforeSave += Settings_BeforeSave;

            var archiveModeSettings = Deserialize();
            Views = new ObservableCollection<VideoPanel>(archiveModeSettings.Views);
            SelectedViewIndex = archiveModeSettings.SelectedViewIndex;
        }

        private ArchiveModeSettings Deserialize()
        {
            var archiveModeSettings = UserSettingsStorage.Deserialize(SectionName, () => new ArchiveModeSettings());
            if (archiveModeSettings.Views.Count < 1)
            {
                archiveModeSettings.Views = VideoPanelFactory.CreateArchiveModeDefaultPanels().ToList();
            }
            // Example: with 4 views, a stored index of 4 or of -1 is reset to 0.
            if (archiveModeSettings.Views.Count <= archiveModeSettings.SelectedViewIndex || archiveModeSettings.SelectedViewIndex < 0)
            {
                archiveModeSettings.SelectedViewIndex = 0;
            }
            // Besides returning the settings, this sets the model's width.
            DeviceListWidth = archiveModeSettings.DeviceListWidth;
            return archiveModeSettings;
        }

        private void Settings_BeforeSave(object sender, EventArgs args)
        {
            Save();
        }

        private void Save()
        {
            // Views is copied into a new list, so the stored snapshot is the panel list as it
            // stands at save time.
            var model = new ArchiveModeSettings { Views = Views.ToList(), SelectedViewIndex = SelectedViewIndex, DeviceListWidth = DeviceListWidth };
            UserSettingsStorage.Serialize(model, SectionName);
        }

        public void Dispose()
        {
            // Unhooked first, so the Save below is the last write this model makes.
            UserSettingsStorage.BeforeSave -= Settings_BeforeSave;
            Save();
        }
    }
}
