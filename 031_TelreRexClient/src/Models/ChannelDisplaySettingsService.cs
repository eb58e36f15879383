/*
 * Keeps per-channel display settings in a section that is loaded from user settings storage when
 * the service is built. The section is written back on each BeforeSave event until Dispose unhooks
 * the handler. AddOrUpdate edits the section's list, keeping only non-default entries, and raises
 * SettingsChanged. FindSource returns the stored entry, or a fresh default one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public interface IChannelDisplaySettingsService
    {
        event EventHandler<ChannelDisplaySettings> SettingsChanged; 

        void AddOrUpdate(Marker marker, int brightness, int contrast);

        ChannelDisplaySettings FindSource(Marker marker);
    }

    public class ChannelDisplaySettingsService : IChannelDisplaySettingsService, IDisposable
    {
        const string SectionName = "ChannelDisplaySettings";

		public ChannelDisplaySettingsService(IUserSettingsStorage settingsStorage)
		{
			SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
			// The section is loaded only once. Later edits change this same object, and BeforeSave
			// serializes it back under SectionName.
			Section = Deserialize();
            SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
        }

        private ChannelDisplaySettingsSection Section { get; }

        ChannelDisplaySettingsSection Deserialize()
        {
            return SettingsStorage.Deserialize(SectionName, () => new ChannelDisplaySettingsSection());
        }

        private void SettingsStorage_BeforeSave(object sender, EventArgs args)
        {
            SettingsStorage.Serialize(Section, SectionName);
        }

        private ISettingsStorage SettingsStorage { get; }

        public event EventHandler<ChannelDisplaySettings> SettingsChanged; 

        public void Dispose()
        {
            SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
        }

        /// <summary>
        /// Entries are matched by Marker equality. For an unknown marker, the new entry is stored
        /// only if it is non-default, but SettingsChanged fires either way. For example, (0, 0)
        /// raises the event with an object that is never added. An existing entry fires only on a
        /// real change, and it is removed once it becomes (0, 0).
        /// </summary>
        public void AddOrUpdate(Marker marker, int brightness, int contrast)
        {
			var channels = Section.Channels;
			var source = channels.Find(x => x.Channel == marker);
            if (source == null)
            {
                source = new ChannelDisplaySettings(marker)
                         {
							 Brightness = brightness,
							 Contrast = contrast
                         };
                if (!source.IsDefault)
					channels.Add(source);
                SettingsChanged?.Invoke(this, source);
                return;
            }

            if (source.Brightness != brightness || source.Contrast != contrast)
            {
				source.Brightness = brightness;
				source.Contrast = contrast;
                if (source.IsDefault)
					channels.Remove(source);

                SettingsChanged?.Invoke(this, source);
            }
        }

        public ChannelDisplaySettings FindSource(Marker marker)
        {
            // Never returns null. For an unknown marker the default object is not added to the
            // list, so changing its properties directly is not persisted.
            return Section.Channels.Find(x => x.Channel == marker) ?? new ChannelDisplaySettings(marker);
        }
    }

    [DataContract(Namespace = "")]
    public class ChannelDisplaySettingsSection
    {
        [DataMember(Name = "Channels")]
		public List<ChannelDisplaySettings> Channels { get; private set; } = new List<ChannelDisplaySettings>();

		[OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            // Channels is recreated when it is null after deserialization, which happens when the
            // stored data has no Channels element, because data-contract deserialization does not
            // run the initializer.
            if (Channels == null)
				Channels = new List<ChannelDisplaySettings>();

			// Чистим список от источников, для которых содержатся
			//		настройки по умолчанию.
			this.Channels.RemoveAll(x => x.IsDefault);
        }
    }
}
