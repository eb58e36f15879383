/*
 * Stores every raw key/value setting a server sends. Each setting is first offered to
 * TelreRexSettingsReflector, which decides whether it is known. The setting then goes into the
 * known or the unknown dictionary, and the matching event is raised. Removal clears both
 * dictionaries and gives the reflector a chance to undo the setting.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex
{
    public class TelreRexServerConfiguration : NotifyObject
    {
        private readonly object _allSettingsSyncRoot = new object();
        /// <summary>
        /// Both dictionaries are guarded by this lock; readers receive snapshots.
        /// </summary>
        private readonly Dictionary<string, string> _allSettings = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _unknownSettings = new Dictionary<string, string>();

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while other threads
        /// keep adding settings.
        /// </summary>
        [NotNull]
        public IReadOnlyDictionary<string, string> GetAllSettingsSnapShot()
        {
            lock (_allSettingsSyncRoot)
            {
                return new Dictionary<string, string>(_allSettings);
            }
        }

        [NotNull]
        public IReadOnlyDictionary<string, string> UnknownSettings
        {
            get
            {
                lock (_allSettingsSyncRoot)
                {
                    return new Dictionary<string, string>(_unknownSettings);
                }
            }
        }

        public event EventHandler<KeyValuePair<string, string>> SettingUpdated;
        public event EventHandler<KeyValuePair<string, string>> UnknownSettingUpdated;

        public event EventHandler<string> SettingRemoved;
        public event EventHandler<string> UnknownSettingRemoved;

        internal TelreRexServerConfiguration([NotNull] TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }

        [NotNull]
        public TelreRexServer Server { get; }

        /// <summary>
        /// A key that TryReadKey rejects returns false without storing anything or raising any
        /// event. The value is passed by ref, so what gets stored and reported is whatever the
        /// reflector leaves in it. The setting is stored under the original key, not the corrected
        /// parts. Events are raised after the lock is released.
        /// </summary>
        internal bool AddSetting([NotNull] string key, [NotNull] string value)
        {
            if (!key.TryReadKey(out var keyParts)) return false;

            var settingKnown = TelreRexSettingsReflector.UpdateSetting(Server, keyParts, ref value);
            if (settingKnown)
            {
                lock (_allSettingsSyncRoot)
                {
                    _allSettings[key] = value;
                }
                SettingUpdated?.Invoke(this, new KeyValuePair<string, string>(key, value));
                return true;
            }

            lock (_allSettingsSyncRoot)
            {
                _unknownSettings[key] = value;
            }
            UnknownSettingUpdated?.Invoke(this, new KeyValuePair<string, string>(key, value));
            return false;
        }

        /// <summary>
        /// Returns true when the reflector recognises the key, even if neither dictionary held it.
        /// In that case UnknownSettingRemoved is not raised, even if the key was in the unknown
        /// dictionary. Otherwise the result is whether either dictionary held the key.
        /// </summary>
        internal bool RemoveSetting([NotNull] string settingKey)
        {
            bool presentAllSettings;
            bool presentUnknownSettings;
            lock (_allSettingsSyncRoot)
            {
                presentAllSettings = _allSettings.Remove(settingKey);
                presentUnknownSettings = _unknownSettings.Remove(settingKey);
            }

            if (presentAllSettings)
            {
                SettingRemoved?.Invoke(this, settingKey);
            }

            if (settingKey.TryReadKey(out var keyParts))
            {
                var settingKnown = TelreRexSettingsReflector.OnRemoveSetting(Server, keyParts);
                if (settingKnown) return true;
            }

            if (presentUnknownSettings)
            {
                UnknownSettingRemoved?.Invoke(this, settingKey);
            }

            return presentAllSettings || presentUnknownSettings;
        }
    }
}
