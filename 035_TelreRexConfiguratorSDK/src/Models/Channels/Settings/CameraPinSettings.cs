/*
 * Keeps an editable copy of one camera pin's name and on/off messages, tracks whether it differs
 * from the last loaded or saved state, and writes it back to the server. The constructor fetches
 * the stored settings through the subclass's GetPinSettings. It keeps them as the baseline, edits
 * a clone and listens to a watcher for outside changes. Setters flow into OnPropertyChanged, which
 * copies the value into the clone and recomputes HasUnsavedChanges. Watcher events refetch the
 * settings and recompute HasExternalChanges. SaveAsync replaces both copies with what the server
 * returns and clears both flags.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Catel;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Channels.Settings
{
    public abstract class CameraPinSettings : NotifyObject
    {
        private string _name;

        private string _messageOn;

        private string _messageOff;

        private bool _hasUnsavedChanges;

        private bool _hasExternalChanges;

        /// <summary>
        /// Baseline from the last load or save; both change flags compare against it.
        /// </summary>
        private IpCameraPinSettings _settingsOriginal;

        /// <summary>
        /// Working copy that OnPropertyChanged edits and SaveAsync sends; it is always a separate
        /// instance from the baseline, because the baseline is the clone.
        /// </summary>
        private IpCameraPinSettings _settingsActual;

        private readonly IPropertyWatcher _watcher;

        /// <summary>
        /// While above zero, property changes are still raised but not copied into the working
        /// copy, so values loaded from settings don't count as edits.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        /// <summary>
        /// Called from the base constructor before the subclass constructor body runs, so overrides
        /// should rely only on their arguments.
        /// </summary>
        protected abstract IpCameraPinSettings GetPinSettings(TelreRexChannel channel, int pinId);

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string MessageOn
        {
            get => _messageOn;
            set => SetProperty(ref _messageOn, value);
        }

        public string MessageOff
        {
            get => _messageOff;
            set => SetProperty(ref _messageOff, value);
        }

        public int ChannelID => Channel.ChannelID;

        public int PinId { get; }

        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;
            private set => SetProperty(ref _hasUnsavedChanges, value);
        }

        public bool HasExternalChanges
        {
            get => _hasExternalChanges;
            private set => SetProperty(ref _hasExternalChanges, value);
        }

        private TelreRexChannel Channel { get; }

        protected CameraPinSettings(TelreRexChannel channel, int pinId, bool isInPin)
        {
            Channel = channel ?? throw new ArgumentNullException(nameof(channel));

            PinId = pinId;

            _settingsOriginal = GetPinSettings(channel, pinId);
            _settingsActual = _settingsOriginal.Clone();

            InitPropertiesFrom(_settingsActual);

            _watcher = IpCameraPinSettings.CreateWatcher(Channel, pinId, isInPin);
            _watcher.PropertyChanged += WatcherOnPropertyChanged;
        }

        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            // Increments the counter when the token is created and decrements it when the token is
            // disposed; Interlocked keeps concurrent counts consistent.
            return new DisposableToken(this,
                token => Interlocked.Increment(ref _ignorePropertyChangedCounter),
                token => Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }

        private void InitPropertiesFrom(IpCameraPinSettings settings)
        {
            using (CreateIgnorePropertyChangedMonitor())
            {
                Name = settings.Name;
                MessageOn = settings.MessageOn;
                MessageOff = settings.MessageOff;
            }
        }

        public void Dispose()
        {
            _watcher.PropertyChanged -= WatcherOnPropertyChanged;
            _watcher.Dispose();
        }

        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken,
            bool suppressReconnection = false)
        {
            // If the server call throws, nothing below runs and the edit state stays as it was.
            // After ConfigureAwait(false), the following notifications may be raised on a
            // thread-pool thread.
            var newSettings = await Channel.Server.ApplySettingsAsync<IpCameraPinSettings>(_settingsActual, trace, suppressReconnection,
                cancellationToken).ConfigureAwait(false);
            _settingsActual = newSettings;
            _settingsOriginal = _settingsActual.Clone();

            HasUnsavedChanges = HasExternalChanges = false;

            // Reloads the properties under the ignore counter so the refreshed values don't mark
            // the copy as changed again.
            InitPropertiesFrom(_settingsActual);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(propertyName);
                return;
            }

            // Only the three edited values are copied; other names, including the two flag
            // properties, go straight to the base notification.
            switch (propertyName)
            {
                case nameof(Name):
                    _settingsActual.Name = Name;
                    CheckForUnsavedChanges();
                    break;
                case nameof(MessageOn):
                    _settingsActual.MessageOn = MessageOn;
                    CheckForUnsavedChanges();
                    break;
                case nameof(MessageOff):
                    _settingsActual.MessageOff = MessageOff;
                    CheckForUnsavedChanges();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void WatcherOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        private void CheckForExternalChanges()
        {
            // Refetches the stored settings on every watcher event, so the flag follows each
            // refetch; SaveAsync also clears it.
            var current = GetPinSettings(Channel, PinId);
            HasExternalChanges = !_settingsOriginal.Equals(current);
        }

        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
        }
    }
}
