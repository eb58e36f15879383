/*
 * Edits a server's storage settings through two copies: an original snapshot read from the server
 * and a working clone that the property setters write into. Comparing the two gives
 * HasUnsavedChanges. A watcher re-reads the server settings and compares them with the original to
 * give HasExternalChanges. SaveAsync sends the working copy to the server and takes the result as
 * the new baseline. Dispose unhooks and disposes the watcher.
 */
using System;
using System.ComponentModel;
using TelreRex.Enterprise.SDK;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Common;
using TelreRex.Settings;

namespace TelreRex.Configurator.SDK.Models.Servers
{
	public class StorageCommonSettings : NotifyObject, IStorageCommonSettings, ISettings, INotifyPropertyChanged, IDisposable
	{
		#region IStorageCommonSettings
		private bool _isMdrEnabled;
		public bool IsMDREnabled
		{
			get { return _isMdrEnabled; }
			set { SetProperty(ref _isMdrEnabled, value); }
		}

		private bool _isArchiveEncryptionEnabled;
		public bool IsArchiveEncryptionEnabled
		{
			get { return _isArchiveEncryptionEnabled; }
			set { SetProperty(ref _isArchiveEncryptionEnabled, value); }
		}

		private string? _archiveEncryptionPassword;
		public string? ArchiveEncryptionPassword
		{
			// The password can be set from outside but read only inside this class.
			private get { return _archiveEncryptionPassword; }
			set { SetProperty(ref _archiveEncryptionPassword, value); }
		}

		public bool IsMDRSupported { get; }

		public bool IsArchiveEncryptionSupported { get; }
		#endregion IStorageCommonSettings

		#region ISettings
		private bool _hasUnsavedChanges;
		public bool HasUnsavedChanges
		{
			get { return _hasUnsavedChanges; }
			private set { SetProperty(ref _hasUnsavedChanges, value); }
		}

		private bool _hasExternalChanges;
		public bool HasExternalChanges
		{
			get { return _hasExternalChanges; }
			private set { SetProperty(ref _hasExternalChanges, value); }
		}
		#endregion ISettings

		private StorageSettings _securitySettingsOriginal;
		private StorageSettings _securitySettingsActual;
		private readonly IPropertyWatcher _watcher;
		private TelreRexServer Server { get; }

		public StorageCommonSettings(TelreRexServer server)
		{
			Server = server ?? throw new ArgumentNullException(nameof(server));
			_securitySettingsOriginal = Server.GetStorageSettings();
			// The working copy must be a separate clone, because every change check compares it
			// with the original.
			_securitySettingsActual = _securitySettingsOriginal.Clone();
			IsMDRSupported = TelreRexServerFeatures.MDR(Server.Version);
			IsArchiveEncryptionSupported = TelreRexServerFeatures.IsArchiveEncryptionSupported(Server.Version);
			// Writes the backing fields directly instead of using the setters, so no SetProperty
			// call runs during construction.
			_isMdrEnabled = _securitySettingsActual.IsMDREnabled;
			_isArchiveEncryptionEnabled = _securitySettingsActual.IsArchiveEncryptionEnabled;

			_watcher = StorageSettings.CreateWatcher(server);
			_watcher.PropertyChanged += WatcherOnPropertyChanged;
		}

		public void Dispose()
		{
			_watcher.PropertyChanged -= WatcherOnPropertyChanged;
			_watcher.Dispose();
		}

		public async Task SaveAsync(Action<string> trace, CancellationToken cancellationToken, bool suppressReconnection = false)
		{
			// When archive encryption is unsupported, nothing is sent, even if the MDR flag
			// changed.
			if (!IsArchiveEncryptionSupported)
				return;

			var newSettings = await Server.ApplySettingsAsync<StorageSettings>(_securitySettingsActual, trace, suppressReconnection, cancellationToken).ConfigureAwait(false);
			// The server's returned settings replace the working copy, and the original is cloned
			// from them, so later edits are compared against what was saved.
			_securitySettingsActual = newSettings;
			_securitySettingsOriginal = _securitySettingsActual.Clone();
			HasUnsavedChanges = HasExternalChanges = false;
		}

		/// <summary>
		/// Copies each edited property into the working settings before the base class raises the
		/// change notification.
		/// </summary>
		protected override void OnPropertyChanged(string? propertyName)
		{
			switch (propertyName)
			{
				case nameof(IsMDREnabled):
					_securitySettingsActual.IsMDREnabled = IsMDREnabled;
					CheckForUnsavedChanges();
					break;

				case nameof(IsArchiveEncryptionEnabled):
					// Turning encryption off clears the working password. Turning it on writes
					// nothing, so the working copy only changes once a password is set.
					if (!IsArchiveEncryptionEnabled)
						_securitySettingsActual.ArchiveEncryptionPassword = null;
					CheckForUnsavedChanges();
					break;

				case nameof(ArchiveEncryptionPassword):
					_securitySettingsActual.ArchiveEncryptionPassword = ArchiveEncryptionPassword;
					// The working settings derive the flag from the password; the shown flag follows.
					IsArchiveEncryptionEnabled = _securitySettingsActual.IsArchiveEncryptionEnabled;
					CheckForUnsavedChanges();
					break;
			}

			base.OnPropertyChanged(propertyName);
		}

		private void WatcherOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			CheckForExternalChanges();
		}

		private void CheckForExternalChanges()
		{
			var currentSettings = Server.GetStorageSettings();
			// Compares against the original snapshot rather than the working copy, so the user's
			// own edits don't count as external changes.
			HasExternalChanges = IsArchiveEncryptionSupported && !_securitySettingsOriginal.Equals(currentSettings);
		}

		private void CheckForUnsavedChanges()
		{
			// Always false when archive encryption is unsupported.
			HasUnsavedChanges = IsArchiveEncryptionSupported && !_securitySettingsOriginal.Equals(_securitySettingsActual);
		}
	}
}
