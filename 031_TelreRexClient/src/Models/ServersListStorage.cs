/*
 * Holds the in-memory list of saved server states and persists it under the "ServersStates"
 * settings section. On construction it loads that section, or else converts markers from the
 * "Servers" section. It exposes the list read-only, while Add, Remove, Activate and Inactivate
 * change it by marker. Because the section hooks the storage's BeforeSave event, the current list
 * is written on every storage save until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    public class ServersListStorage : IServersStatesService, IDisposable
    {
        private readonly ISettingsStorage              _settingsStorage;
        private readonly ObservableCollection<ServerSavedState> _serverStates;

        private SettingsSection<ServerSavedState[]> Settings { get; }

        public ReadOnlyObservableCollection<ServerSavedState> ServersStates { get; }

        public ServersListStorage(IUserSettingsStorage settingsStorage)
        {
            _settingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
            // This must be set before Deserialize runs on the next line, because Deserialize reads
            // through Settings. GetServersSnapshot makes each save write the list as it is at that
            // moment.
            Settings = new SettingsSection<ServerSavedState[]>(settingsStorage, "ServersStates", GetServersSnapshot);
            _serverStates = new ObservableCollection<ServerSavedState>(Deserialize(settingsStorage));
            ServersStates = new ReadOnlyObservableCollection<ServerSavedState>(_serverStates);
        }

        public void Save()
        {
            // The legacy section is dropped before the current one is written, so only the new
            // section remains in storage.
            _settingsStorage.RemoveSection(@"Servers");
            Settings.Save();
        }

        public void Dispose()
        {
            Settings.Dispose();
        }

        private ServerSavedState[] GetServersSnapshot() => _serverStates.ToArray();

        private ServerSavedState[] Deserialize(ISettingsStorage settingsStorage)
        {
            // Migration from old version
            Marker[]? markersLegacy;
            // Disposing the temporary section at once removes its BeforeSave handler, so a later
            // save cannot write an empty marker array back.
            using (var markerSection = new SettingsSection<Marker[]>(settingsStorage, "Servers", Array.Empty<Marker>))
            {
                markersLegacy = markerSection.Deserialize(() => null);
            }

            var servers = Settings.Deserialize(() => null);

            // A stored ServersStates section wins; legacy markers are converted only when it is
            // absent, and with neither the list starts empty.
            if (servers == null)
            {
                servers = markersLegacy?.Select(m => new ServerSavedState(m, true)).ToArray();
            }

            if (servers == null)
            {
                servers = Array.Empty<ServerSavedState>();
            }

            return servers;
        }

        public void Add(ServerSavedState server)
        {
            _serverStates.Add(server);
        }

        public bool Remove(Marker marker)
        {
            var exists = _serverStates.FirstOrDefault(item => item.Marker == marker);
            
            if (exists != null)
            {
                return _serverStates.Remove(exists);
            }

            return false;
        }

        public void Activate(Marker marker)
        {
            var exists = _serverStates.FirstOrDefault(item => item.Marker == marker);

            // An unknown marker is appended as a new state, unlike Inactivate, which ignores
            // markers that are not in the list.
            if (exists == null)
            {
                exists = new ServerSavedState(marker, true);
                _serverStates.Add(exists);
                return;
            }

            exists.IsActive = true;
        }

        public void Inactivate(Marker marker)
        {
            var exists = _serverStates.FirstOrDefault(item => item.Marker == marker);

            if (exists != null)
            {
                exists.IsActive = false;
            }
        }
    }
}
