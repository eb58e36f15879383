/*
 * Wraps one IntegrationAdapterSettings object as bindable SafeRegionPort and AuthType properties.
 * Edits made outside InitPropertiesFrom are written straight into the held object, after which the
 * callback supplied by the creator is invoked. InitPropertiesFrom swaps in a new object without
 * triggering that write-back, and Equals compares the held object with another.
 */
using System;
using TelreRex.Common.Models.Servers;
using TelreRex.Settings;
using System.Threading;

namespace TelreRex.Configurator.SDK.Models.Servers
{
    public class VideoServerIntegrationAdapterSettings : NotifyObject
    {
        /// <summary>
        /// Last preserved settings chunk from the server.
        /// Also contains last saved settings.
        /// </summary>
        private IntegrationAdapterSettings _settingsOriginal;

        /// <summary>
        /// Supplied by the creator and invoked after each edit is written into the held settings
        /// object.
        /// </summary>
        private readonly Action _checkForUnsavedChanges;

        private int? _safeRegionPort;
        private AuthType _authType;

        /// <summary>
        /// Above zero while InitPropertiesFrom loads values, so OnPropertyChanged does not write
        /// them back or invoke the callback.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        public bool IsIntegrationSettingsSupported { get; }

        public int? SafeRegionPort
        {
            get => _safeRegionPort;
            set => SetProperty(ref _safeRegionPort, value, nameof(SafeRegionPort));
        }

        public AuthType AuthType
        {
            get => _authType;
            set => SetProperty(ref _authType, value, nameof(AuthType));
        }

        public VideoServerIntegrationAdapterSettings(IntegrationAdapterSettings adapterSettings, bool isIntegrationSettingsSupported, Action checkForUnsavedChanges)
        {
            _checkForUnsavedChanges = checkForUnsavedChanges;
            IsIntegrationSettingsSupported = isIntegrationSettingsSupported;
            InitPropertiesFrom(adapterSettings);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(propertyName);
                return;
            }

            switch (propertyName)
            {
                case nameof(SafeRegionPort):
                    // A null port is stored as 0, the inverse of the mapping in
                    // InitPropertiesFrom.
                    _settingsOriginal.HttpIviPort = SafeRegionPort ?? 0;
                    _checkForUnsavedChanges.Invoke();
                    break;
                case nameof(AuthType):
                    _settingsOriginal.HttpIviPortAuth = AuthType;
                    _checkForUnsavedChanges.Invoke();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new Catel.DisposableToken(this, _ => Interlocked.Increment(ref _ignorePropertyChangedCounter), _ => Interlocked.Decrement(ref _ignorePropertyChangedCounter), null);
        }

        public void InitPropertiesFrom(IntegrationAdapterSettings adapterSettings)
        {
            _settingsOriginal = adapterSettings;
            using (CreateIgnorePropertyChangedMonitor())
            {
                // A stored port of 0 is shown as null, and any other value unchanged. Example: 0
                // shows as null, 80 as 80.
                SafeRegionPort = (adapterSettings.HttpIviPort == 0) ? null : adapterSettings.HttpIviPort;
                AuthType = adapterSettings.HttpIviPortAuth;
            }
        }
        
        /// <summary>
        /// Compares the held object, including any edits written into it, with other using its
        /// Equals.
        /// </summary>
        public bool Equals(IntegrationAdapterSettings other) => _settingsOriginal.Equals(other);
    }
}
