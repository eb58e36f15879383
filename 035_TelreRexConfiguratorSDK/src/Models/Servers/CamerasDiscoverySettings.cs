/*
 * Keeps an editable login and password for ONVIF camera discovery in step with a server. It holds
 * two copies of the server settings: an original, as last read or saved, and an actual copy that
 * the property setters write into. Comparing the two sets HasUnsavedChanges. A watcher on the
 * server reports changes, and each report rebuilds settings from the server and compares them with
 * the original to set HasExternalChanges. SaveAsync sends the actual copy, adopts the returned
 * settings as both copies and clears both flags, and Dispose detaches from and disposes the
 * watcher.
 */
using TelreRex.Configurator.SDK.Diagnostics;
using TelreRex.Enterprise.Domain.Shared.Api.ONVIF;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Servers
{
    /// <summary>
    /// The cameras discovery settings.
    /// </summary>
    public class CamerasDiscoverySettings : NotifyObject, ISettings
    {
        private string _login;
        private string _password;
        private bool _hasUnsavedChanges;
        private bool _hasExternalChanges;
        /// <summary>
        /// Baseline for both change checks; only the constructor and SaveAsync replace it.
        /// </summary>
        private OnvifCamerasDiscoverySettings _settingsOriginal;
        /// <summary>
        /// Working copy edited through Login and Password; this is the object SaveAsync sends to
        /// the server.
        /// </summary>
        private OnvifCamerasDiscoverySettings _settingsActual;
        private readonly TelreRex.Settings.IPropertyWatcher _watcher;
        /// <summary>
        /// Above zero while properties are being loaded from settings, so OnPropertyChanged skips
        /// copying them back and re-checking; being a counter, such spans can nest.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        /// <summary>
        /// Gets or sets login for ONVIF cameras discovery.
        /// </summary>
        public string Login
        {
            get => _login;

            set => SetProperty(ref _login, value, nameof(Login));
        }

        /// <summary>
        /// Gets or sets password for ONVIF cameras discovery.
        /// </summary>
        public string Password
        {
            get => _password;

            set => SetProperty(ref _password, value, nameof(Password));
        }

        /// <summary>
        /// Gets a flag whether <see cref="CamerasDiscoverySettings"/> has unsaved changes.
        /// </summary>
        /// <remarks>
        /// To apply the changes made, call the <see cref="SaveAsync(Action{string},CancellationToken,bool)"/>.
        /// </remarks>
        public bool HasUnsavedChanges
        {
            get => _hasUnsavedChanges;

            private set => SetProperty(ref _hasUnsavedChanges, value, nameof(HasUnsavedChanges));
        }

        /// <summary>
        /// Gets a flag whether <see cref="CamerasDiscoverySettings"/> has external changes.
        /// </summary>
        public bool HasExternalChanges
        {
            get => _hasExternalChanges;

            private set => SetProperty(ref _hasExternalChanges, value, nameof(HasExternalChanges));
        }


        private TelreRexServer Server { get; }

        public CamerasDiscoverySettings(TelreRexServer server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));

            _settingsOriginal = new OnvifCamerasDiscoverySettings(server);
            // Cloned so that edits to the actual copy leave the original untouched for comparison.
            _settingsActual = _settingsOriginal.Clone();

            InitPropertiesFrom(_settingsActual);

            // Each change the watcher reports leads to CheckForExternalChanges.
            _watcher = OnvifCamerasDiscoverySettings.CreateWatcher(Server);
            _watcher.PropertyChanged += WatcherOnPropertyChanged;
        }

        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            // Catel's DisposableToken runs the first action on creation and the second on
            // disposal, so a using block marks a span in which property changes are not treated as
            // edits.
            return new Catel.DisposableToken(
                            this,
                            token => System.Threading.Interlocked.Increment(ref _ignorePropertyChangedCounter),
                            token => System.Threading.Interlocked.Decrement(ref _ignorePropertyChangedCounter));
        }


        private void InitPropertiesFrom(OnvifCamerasDiscoverySettings settings)
        {
            // Inside the monitor the setters still notify listeners, but they neither write into
            // the actual copy nor touch HasUnsavedChanges.
            using (CreateIgnorePropertyChangedMonitor())
            {
                Login = settings.Login;
                Password = settings.Password;
            }
        }

        public void Dispose()
        {
            _watcher.PropertyChanged -= WatcherOnPropertyChanged;   
            _watcher.Dispose();
        }

        /// <summary>
        /// Saves all non-external changes to the server.
        /// </summary>
        /// <param name="trace">Tracing methods on the server, if <see langword="null"/>, no tracing.</param>
        /// <param name="cancellationToken">Cancellation token to stop saving.</param>
        /// <param name="suppressReconnection">Flag suppressing auto-connection until all changes are applied</param>
        public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
        {
            // The server returns the settings as applied; those, not the local copy, become the
            // new baseline.
            var settings = await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);

            _settingsActual = settings;
            _settingsOriginal = _settingsActual.Clone();
            HasUnsavedChanges = HasExternalChanges = false;

            // Reloads Login and Password from the applied settings under the monitor, so the
            // refresh does not count as an edit.
            InitPropertiesFrom(_settingsActual);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Loading path: forward the notification only.
            if (_ignorePropertyChangedCounter > 0)
            {
                base.OnPropertyChanged(propertyName);
                return;
            }

            switch (propertyName)
            {
                case nameof(Login):
                    // Example: setting Login to a new value copies it into the actual copy here,
                    // then HasUnsavedChanges is recomputed from whether the actual copy still
                    // equals the original.
                    _settingsActual.Login = Login;
                    CheckForUnsavedChanges();
                    break;
                case nameof(Password):
                    _settingsActual.Password = Password;
                    CheckForUnsavedChanges();
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void WatcherOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CheckForExternalChanges();
        }

        private void CheckForExternalChanges()
        {
            // Builds fresh settings from the server on each call and compares them with the saved
            // baseline, not with local edits, so unsaved local edits alone never set this flag.
            var actualSettings = new OnvifCamerasDiscoverySettings(Server);
            HasExternalChanges = !_settingsOriginal.Equals(actualSettings);
        }

        private void CheckForUnsavedChanges()
        {
            HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
        }
    }
}
