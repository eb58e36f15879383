/*
 * Holds a snapshot of archive encryption and motion-detector recording settings and writes it to a
 * server. ApplyAsync clones the snapshot and compares it with the current server.Settings. It
 * checks feature support for the server version and writes only the keys that changed, through the
 * base class's SetValue, ResetValue and SetValueExactly. The nested Watcher forwards
 * server-settings change events for the two matching properties.
 */
namespace TelreRex.Settings
{
	using System;
	using System.ComponentModel;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Настройки хранилища сервера.
	/// </summary>
	public class StorageSettings : SettingsSnapshot<StorageSettings>
	{
		private string _archiveEncryptionPassword;

		public bool IsMDREnabled { get; set; }

		public bool IsArchiveEncryptionEnabled { get; private set; }

		public string ArchiveEncryptionPassword
		{
			private get { return _archiveEncryptionPassword; }
			set
			{
				_archiveEncryptionPassword = value;
				// A non-empty password turns encryption on and a null or empty one turns it off,
				// e.g. "abc" gives true and "" gives false.
				this.IsArchiveEncryptionEnabled = !string.IsNullOrEmpty(_archiveEncryptionPassword);
			}
		}

		public StorageSettings(TelreRexServerSettings settings)
		{
			this.IsMDREnabled = settings.IsMDR;
			// The password is not read here, so it stays null.
			this.IsArchiveEncryptionEnabled = settings.IsArchiveEncryptionEnabled;
		}

		private StorageSettings(
			bool isArchiveEncryptionEnabled,
			string archiveEncryptionPassword,
			bool isMdrEnabled)
		{
			this.IsMDREnabled = isMdrEnabled;
			this.ArchiveEncryptionPassword = archiveEncryptionPassword;
			// This runs after the password setter has already set the flag, so the explicit value
			// wins: a clone with the flag true and a null password keeps true.
			this.IsArchiveEncryptionEnabled = isArchiveEncryptionEnabled;
		}
		
		internal override Task<StorageSettings> ApplyAsync(TelreRexServer server, CancellationToken cancellationToken)
		{
			var oldSettings = server.Settings;
			var newSettings = this.Clone();

			// Шифрование архива
			if (newSettings.IsArchiveEncryptionEnabled)
			{
				// With encryption on but no password, as in a snapshot built from server settings,
				// nothing is written.
				if (!string.IsNullOrEmpty(newSettings.ArchiveEncryptionPassword))
				{
					if (!TelreRexServerFeatures.IsArchiveEncryptionSupported(server.Version))
						throw new NotSupportedException();

					SetValue(server, ServerDictionary.Server.ArchiveEncryptionPassword, newSettings.ArchiveEncryptionPassword);
					SetValue(server, ServerDictionary.Server.IsArchiveEncryptionEnabled, true);
				}
			}
			else
			{
				// Disabling sends commands only if the server currently has encryption on.
				if (oldSettings.IsArchiveEncryptionEnabled)
				{
					if (!TelreRexServerFeatures.IsArchiveEncryptionSupported(server.Version))
						throw new NotSupportedException();

					ResetValue(server, ServerDictionary.Server.ArchiveEncryptionPassword);
					SetValue(server, ServerDictionary.Server.IsArchiveEncryptionEnabled, false);
				}
			}

			// Запись по детектору движения
			if (newSettings.IsMDREnabled != oldSettings.IsMDR)
			{
				// Reached only when the value differs from the server's, so an unchanged setting
				// needs no MDR support.
				if (!TelreRexServerFeatures.MDR(server.Version))
					throw new NotSupportedException();

				SetValueExactly(server, ServerDictionary.Server.Mdr, newSettings.IsMDREnabled);
			}

			// Writing the field directly skips the setter, so the returned snapshot keeps its
			// encryption flag.
			newSettings._archiveEncryptionPassword = null;

			return Task.FromResult(newSettings);
		}

		public StorageSettings Clone()
		{
			return new StorageSettings(this.IsArchiveEncryptionEnabled, this.ArchiveEncryptionPassword, this.IsMDREnabled);
		}

		public bool Equals(StorageSettings other)
		{
			return this.IsMDREnabled == other.IsMDREnabled
				&& this.IsArchiveEncryptionEnabled == other.IsArchiveEncryptionEnabled
				&& AreStringSettingsEqual(this.ArchiveEncryptionPassword, other.ArchiveEncryptionPassword);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;

			return obj is StorageSettings ? this.Equals((StorageSettings)obj) : false;
		}
		
		public static IPropertyWatcher CreateWatcher(TelreRexServer server)
		{
			return new Watcher(server);
		}

		private class Watcher : PropertyWatcherBase
		{
			private readonly TelreRexServer _server;

			public Watcher(TelreRexServer server)
			{
				_server = server;

				server.Settings.PropertyChanged += SettingsOnPropertyChanged;
			}

			private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
			{
				// The server settings name this property IsMDR, not IsMDREnabled.
				if (args.PropertyName == "IsArchiveEncryptionEnabled" || args.PropertyName == "IsMDR")
					InvokePropertyChanged(sender, args);
			}

			public override void Dispose()
			{
				_server.Settings.PropertyChanged -= SettingsOnPropertyChanged;

				base.Dispose();
			}
		}
	}
}
