/*
 * Holds the user's notification preferences as properties, loaded from the settings storage
 * section named by SectionName and written back whenever the storage raises BeforeSave. The
 * constructor reads a NotificationOptionsSection, copies its values into the properties, then
 * subscribes to BeforeSave. Settings_BeforeSave rebuilds a section from the current values and
 * serializes it, and Dispose removes the subscription. All setters are private, and the shown code
 * sets them only in the constructor.
 */
using System;
using System.Collections.ObjectModel;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Параметры нотификации
	/// </summary>
	public class UserProfileNotificationOptions : NotifyObject, INotificationOptions, IDisposable
	{
		/// <summary>
		/// Имя секции с параметрами нотификации
		/// </summary>
		public const string SectionName = "NotificationOptions";

		private bool _enabled;

		private bool _showOnlyNotActive;

		private ObservableCollection<Type> _eventTypes;

		private TimeSpan _lifeTime;

		private NotificationAlignment _corner;

		private bool _hideAllWhenFocused;

		/// <inheritdoc />
		public bool Enabled
		{
			get => _enabled;
			private set => SetProperty(ref _enabled, value);
		}

		/// <inheritdoc />
		public bool ShowOnlyNotActive
		{
			get => _showOnlyNotActive;
			private set => SetProperty(ref _showOnlyNotActive, value);
		}

		/// <inheritdoc />
		public ObservableCollection<Type> EventTypes
		{
			get => _eventTypes;
			private set => SetProperty(ref _eventTypes, value);
		}

		/// <inheritdoc />
		public TimeSpan LifeTime
		{
			get => _lifeTime;
			private set => SetProperty(ref _lifeTime, value);
		}

		/// <inheritdoc />
		public NotificationAlignment Corner
		{
			get => _corner;
			private set => SetProperty(ref _corner, value);
		}

		public bool HideAllWhenFocused
		{
			get => _hideAllWhenFocused;
			private set => SetProperty(ref _hideAllWhenFocused, value);
		}

		private IUserSettingsStorage Storage { get; }

		/// <summary>
		/// Создание параметров для нотификации
		/// </summary>
		/// <param name="storage"></param>
		public UserProfileNotificationOptions(IUserSettingsStorage storage)
		{
			// Must be assigned before Deserialize, which reads Storage.
			Storage = storage ?? throw new ArgumentNullException(nameof(storage));

			var activeNotificationOptions = Deserialize();
			ShowOnlyNotActive = activeNotificationOptions.ShowOnlyNotActive;
			HideAllWhenFocused = activeNotificationOptions.HideAllWhenFocused;
			Enabled = activeNotificationOptions.Enabled;
			LifeTime = activeNotificationOptions.LifeTime;
			EventTypes = activeNotificationOptions.EventTypes;
			Corner = activeNotificationOptions.Corner;

			// Subscribed after every property holds its loaded value. Dispose must run to detach
			// this handler from the storage.
			Storage.BeforeSave += Settings_BeforeSave;
		}

		private INotificationOptions Deserialize()
		{
			// Passes a factory that builds a NotificationOptionsSection with its default values.
			return Storage.Deserialize(SectionName, () => new NotificationOptionsSection());
		}

		private void Settings_BeforeSave(object sender, EventArgs args)
		{
			// The section's OnSerializing stores null for EventTypes when every notification event
			// type is selected, and otherwise stores their event names.
			var notificationOptions = new NotificationOptionsSection
			{
				ShowOnlyNotActive = ShowOnlyNotActive,
				HideAllWhenFocused = HideAllWhenFocused,
				Enabled = Enabled,
				EventTypes = EventTypes,
				LifeTime = LifeTime,
				Corner = Corner
			};

			Storage.Serialize(notificationOptions, SectionName);
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// Detaches the constructor's handler so later saves no longer write this instance's
			// values.
			Storage.BeforeSave -= Settings_BeforeSave;
		}
	}
}
