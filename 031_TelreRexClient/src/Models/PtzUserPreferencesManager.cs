/*
 * Keeps per-camera PTZ preferences in a dictionary keyed by marker. The dictionary is loaded from
 * one settings section at construction and written back to that section each time the storage
 * raises BeforeSave. Only values that differ from the caller-supplied default are kept, so a
 * missing entry stands for the default. When servers are removed from the provider's collection,
 * entries for cameras on those servers are dropped. Dispose disposes both subscription tokens,
 * whose second lambdas remove the handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using TelreRex.Client.SDK;

using JetBrains.Annotations;
using TelreRex.Common;

namespace TelreRex.Client.Models
{
    /// <summary>
    /// Manages PtzUserPreferences for each PTZ camera.
    /// </summary>
    public class PtzUserPreferencesManager : IDisposable
    {
        private const string SectionName = "PtzUserPreferences";

        [NotNull]
        private readonly IUserSettingsStorage _settingsStorage;

        [NotNull]
        private readonly IDisposable _serversSubscription;

        [NotNull]
        private readonly Dictionary<Marker, PtzUserPreferences> _preferences;

        [NotNull]
        private readonly IDisposable _saveSubscription;

        public PtzUserPreferencesManager(IUserSettingsStorage settingsStorage, IServerProvider serverProvider)
        {
            _settingsStorage = settingsStorage;
            // The first lambda attaches the save handler and the second detaches it; Dispose
            // relies on this pairing.
            _saveSubscription = new DisposableToken<IUserSettingsStorage>(settingsStorage,
                token => token.Instance.BeforeSave += OnBeforeSave,
                token => token.Instance.BeforeSave -= OnBeforeSave);
            // Servers is watched as a change-notifying collection so that server removals can
            // purge preferences.
            _serversSubscription = new DisposableToken<INotifyCollectionChanged>(serverProvider.Servers,
                token => token.Instance.CollectionChanged += OnServersChanged,
                token => token.Instance.CollectionChanged -= OnServersChanged);

            // The factory supplies an empty dictionary as the fallback value for this section.
            _preferences = settingsStorage.Deserialize(
                SectionName,
                () => new Dictionary<Marker, PtzUserPreferences>());
        }

        public void Dispose()
        {
            _serversSubscription.Dispose();
            _saveSubscription.Dispose();
        }

        /// <summary>
        /// When nothing is stored, value receives the supplied default, and the bool tells the
        /// caller which case applied.
        /// </summary>
        public bool TryGet(Marker marker, out PtzUserPreferences value, PtzUserPreferences defaultPreferences)
        {
            if (_preferences.TryGetValue(marker, out value))
            {
                return true;
            }

            value = defaultPreferences;
            return false;
        }

        public void Set(Marker marker, PtzUserPreferences value, PtzUserPreferences defaultPreferences)
        {
            // Equals uses the preferences type's own equality. Setting a value equal to the
            // default removes the entry, so only customised cameras are saved.
            if (Equals(value, defaultPreferences))
            {
                _preferences.Remove(marker);
                return;
            }

            _preferences[marker] = value;
        }

        private void OnBeforeSave(object sender, System.EventArgs e)
        {
            _settingsStorage.Serialize(_preferences, SectionName);
        }

        private void OnServersChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only Remove actions purge entries; other collection changes leave the dictionary as
            // it is.
            if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                IEnumerable<IServer> removedServers = args.OldItems.Cast<IServer>();

                // Keys are matched to removed servers through Marker.IsSameServer and copied with
                // ToArray first, because removing from a dictionary while enumerating its keys
                // throws.
                foreach (Marker camMarker in _preferences.Keys.Where(camMarker => removedServers.Any(server => Marker.IsSameServer(camMarker, server.Marker)))
                    .ToArray())
                {
                    _preferences.Remove(camMarker);
                }
            }
        }
    }
}
