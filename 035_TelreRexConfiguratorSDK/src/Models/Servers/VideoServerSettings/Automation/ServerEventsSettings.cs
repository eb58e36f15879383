/*
 * Loads a server's automation events, splits them into four observable collections by event type
 * and tracks whether edits differ from the last loaded or saved state. Adding or removing items in
 * any typed collection rebuilds the merged AllEvents list and a new working settings object from
 * it, while edits to item properties only rerun the comparison. SaveAsync applies the working
 * settings to the server and then makes a copy of them the new baseline.
 */
using Catel.Data;
using TelreRex.Settings.Automation;
using TelreRex.UICommon.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Servers.VideoServerSettings.Automation
{
	/// <summary>
	/// Edits a cloned copy of the server's automation events; the loaded original, or the last saved state, is kept untouched
	/// so unsaved changes can be found by comparing the two.
	/// </summary>
	public class ServerEventsSettings : NotifyObject, ISettings, IDisposable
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

		private TelreRexServer Server { get; }


		/// <summary>
		/// Backing list for AllEvents, refilled in the order user, timer, camera, camera pin on
		/// every collection change.
		/// </summary>
		private readonly AdvancedObservableCollection<EventSettings> _allEvents;

		public ReadOnlyObservableCollection<EventSettings> AllEvents { get; }

		public ObservableCollection<UserEventSettings> UserEvents { get; }

		public ObservableCollection<TimerEventSettings> TimerEvents { get; }

		public ObservableCollection<CameraEventSettings> CameraEvents { get; }

		public ObservableCollection<CameraPinEventSettings> CameraPinEvents { get; }

		/// <summary>
		/// One wrapper per typed collection, kept so Dispose can detach and release them.
		/// </summary>
		private readonly List<ChangeNotificationWrapper> _notifications = new();

		private readonly AutomationEventsSettings.IReporter? _reporter;

		private AutomationEventsSettings _settingsOriginal;

		private AutomationEventsSettings _settingsActual;

		private ServerEventsSettings(TelreRexServer server, AutomationEventsSettings settings,
		                             AutomationEventsSettings.IReporter? reporter)
		{
			Server = server;
			_reporter = reporter;

			_settingsOriginal = settings;
			_settingsActual = _settingsOriginal.Clone();

			// The typed collections are filled from the clone's Events, so edits to them do not
			// touch _settingsOriginal.
			_allEvents = new AdvancedObservableCollection<EventSettings>(_settingsActual.Events);

			AllEvents = new ReadOnlyObservableCollection<EventSettings>(_allEvents);

			UserEvents = new ObservableCollection<UserEventSettings>(_settingsActual.Events.OfType<UserEventSettings>());

			TimerEvents = new ObservableCollection<TimerEventSettings>(_settingsActual.Events
			                                                                           .OfType<
				                                                                           TimerEventSettings>());

			CameraEvents = new ObservableCollection<CameraEventSettings>(_settingsActual.Events
			                                                                            .OfType<
				                                                                            CameraEventSettings>());

			CameraPinEvents = new ObservableCollection<CameraPinEventSettings>(_settingsActual.Events
			                                                                                  .OfType<
				                                                                                  CameraPinEventSettings>());

			// The collections are held as object because their element types differ; each gets a
			// wrapper that reports both item adds and removes and property changes of items.
			var models = new[] { UserEvents as object, TimerEvents, CameraEvents, CameraPinEvents };
			foreach (var model in models)
			{
				var wrapper = new ChangeNotificationWrapper(model);

				wrapper.CollectionChanged += WrapperOnCollectionChanged;

				wrapper.CollectionItemPropertyChanged += WrapperOnCollectionItemPropertyChanged;

				_notifications.Add(wrapper);
			}
		}

		private void WrapperOnCollectionItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			CheckForUnsavedChanges();
		}

		/// <summary>
		/// Any add, remove or move replaces _settingsActual with a new settings object over the
		/// merged list, so after the first rebuild only events held in one of the four typed
		/// collections remain in it.
		/// </summary>
		private void WrapperOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			_allEvents.SetItems(UserEvents.Cast<EventSettings>().Concat(TimerEvents).Concat(CameraEvents)
			                              .Concat(CameraPinEvents));

			_settingsActual = new AutomationEventsSettings(AllEvents, _reporter);

			CheckForUnsavedChanges();
		}


		public static async Task<ServerEventsSettings>
			CreateAsync(TelreRexServer server, AutomationEventsSettings.IReporter? reporter,
			            CancellationToken cancellationToken)
		{
			// The ! only silences the nullable warning; this is a plain null comparison.
			if (server == null!)
				throw new ArgumentNullException(nameof(server));


			var settings = await AutomationEventsSettings.CreateAsync(server, reporter, cancellationToken);

			return new ServerEventsSettings(server, settings, reporter);
		}


		public void Dispose()
		{
			foreach (var notification in _notifications)
			{
				notification.CollectionChanged -= WrapperOnCollectionChanged;
				notification.CollectionItemPropertyChanged -= WrapperOnCollectionItemPropertyChanged;
				notification.UnsubscribeFromAllEvents();
			}

			_notifications.Clear();
		}

		/// <summary>
		/// If ApplySettingsAsync throws, the baseline and flags stay as they were. Because of
		/// ConfigureAwait(false), the flag updates and their change notifications may run off the
		/// caller's thread.
		/// </summary>
		public async Task SaveAsync(Action<string>? trace, CancellationToken cancellationToken,
		                            bool suppressReconnection = false)
		{
			await Server.ApplySettingsAsync(_settingsActual, trace, suppressReconnection, cancellationToken)
			            .ConfigureAwait(false);

			// The baseline is a clone, so later edits to _settingsActual do not leak into it.
			_settingsOriginal = _settingsActual.Clone();

			HasUnsavedChanges = HasExternalChanges = false;
		}


		private void CheckForUnsavedChanges()
		{
			HasUnsavedChanges = !_settingsOriginal.Equals(_settingsActual);
		}
	}
}
