/*
 * Edits one automation macro of a server, its Name and its Commands list, in a working clone that
 * is compared against a baseline to set HasUnsavedChanges. New builds an empty macro with a given
 * id, and CreateAsync loads an existing one. Command adds and removes copy the list into the
 * working settings, command edits and Name changes rerun the comparison, and SaveAsync applies the
 * working settings and then makes a clone of them the new baseline.
 */
using Catel.Data;
using TelreRex.Settings.Automation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation
{
	public class ServerMacroSettings : NotifyObject, ISettings, IDisposable
	{
		private bool _hasUnsavedChanges;

		public bool HasUnsavedChanges
		{
			get => _hasUnsavedChanges;
			private set => SetProperty(ref _hasUnsavedChanges, value);
		}

		private bool _hasExternalChanges;

		public bool HasExternalChanges
		{
			get => _hasExternalChanges;
			private set => SetProperty(ref _hasExternalChanges, value);
		}

		private string _name;

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public ObservableCollection<MacroCommand> Commands { get; }

		/// <summary>
		/// Returns a clone, so callers cannot alter the working settings behind the change
		/// tracking.
		/// </summary>
		public AutomationMacroSettings GetInternalMacroSettings()
		{
			return _settingsActual.Clone();
		}

		private TelreRexServer Server { get; }

		private AutomationMacroSettings _settingsOriginal;

		private AutomationMacroSettings _settingsActual;

		private readonly ChangeNotificationWrapper _notifications;

		private ServerMacroSettings(TelreRexServer server, AutomationMacroSettings settings)
		{
			Server = server;

			_settingsOriginal = settings;

			_settingsActual = _settingsOriginal.Clone();

			Commands = new ObservableCollection<MacroCommand>(_settingsActual.Commands);

			// The OnPropertyChanged override writes Name into _settingsActual, so the clone must
			// exist before this assignment.
			Name = _settingsActual.Name;

			_notifications = new ChangeNotificationWrapper(Commands);
			_notifications.CollectionChanged += WrapperOnCollectionChanged;
			_notifications.CollectionItemPropertyChanged += WrapperOnCollectionItemPropertyChanged;
		}

		private void WrapperOnCollectionItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			CheckForUnsavedChanges();
		}

		private void WrapperOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// The working list is replaced by a snapshot of Commands; each later add or remove
			// replaces it again.
			_settingsActual.Commands = Commands.ToList();
			CheckForUnsavedChanges();
		}


		public static ServerMacroSettings New(TelreRexServer server, int macroId, string name)
		{
			// The baseline is created with Id -1 and its clone then gets macroId through the
			// nested initializer, which runs after the constructor; no comparison runs for this Id
			// change itself.
			return new ServerMacroSettings(server, new AutomationMacroSettings(-1, name, Enumerable.Empty<MacroCommand>()))
				   {
					   _settingsActual =
					   {
						   Id = macroId,
					   },
				   };
		}

		public static async Task<ServerMacroSettings> CreateAsync(TelreRexServer server, int id,
		                                                          CancellationToken cancellationToken)
		{
			if (server == null!)
				throw new ArgumentNullException(nameof(server));


			var settings = await AutomationMacroSettings.CreateAsync(server, id, cancellationToken);

			return new ServerMacroSettings(server, settings);
		}


		public void Dispose()
		{
			_notifications.CollectionChanged -= WrapperOnCollectionChanged;
			_notifications.CollectionItemPropertyChanged -= WrapperOnCollectionItemPropertyChanged;
			_notifications.UnsubscribeFromAllEvents();
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Only Name is copied into the working settings; other properties, including
			// HasUnsavedChanges, pass straight through, so setting the flag does not recurse into
			// the check.
			if (propertyName == nameof(Name))
			{
				_settingsActual.Name = Name;
				CheckForUnsavedChanges();
			}

			base.OnPropertyChanged(propertyName);
		}

		public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken,
		                            bool suppressReconnection = false)
		{
			// If applying throws, the baseline and flags keep their previous values; after
			// ConfigureAwait(false) the flag notifications may be raised off the caller's thread.
			await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken)
			            .ConfigureAwait(false);

			_settingsOriginal = _settingsActual.Clone();

			HasUnsavedChanges = HasExternalChanges = false;
		}

		private void CheckForUnsavedChanges()
		{
			HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
		}
	}
}
