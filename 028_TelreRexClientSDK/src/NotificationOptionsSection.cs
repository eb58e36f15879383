using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Параметры нотификаций закодированные в секцию
	/// </summary>
	[DataContract(Namespace = "")]
	[Enterprise]
	internal class NotificationOptionsSection : INotificationOptions
	{
		/// <summary>
		/// Показывать всплывающие уведомлении
		/// </summary>
		[DataMember(Name = nameof(Enabled), EmitDefaultValue = false)]
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// Показывать нотификацию только если она приходит не для активной камеры
		/// </summary>
		[DataMember(Name = nameof(ShowOnlyNotActive), EmitDefaultValue = false)]
		public bool ShowOnlyNotActive { get; set; } = true;

		/// <summary>
		/// Выбранные тревоги
		/// </summary>
		public ObservableCollection<Type> EventTypes { get; set; } = new ObservableCollection<Type>(NotificationHelper.GetEventTypesNotifications());

		/// <summary>
		/// Выбранные тревоги
		/// </summary>
		[DataMember(Name = nameof(EventTypes), EmitDefaultValue = false)]
		private List<string> _eventTypes;

		/// <summary>
		/// Время жизни всплывающего сообщения
		/// </summary>
		[DataMember(Name = nameof(LifeTime), EmitDefaultValue = false)]
		public TimeSpan LifeTime { get; set; } = TimeSpan.FromSeconds(30);

		/// <summary>
		/// Выравнивание места появления окна
		/// </summary>
		[DataMember(Name = nameof(Corner), EmitDefaultValue = false)]
		public NotificationAlignment Corner { get; set; }

		/// <summary>
		/// Скрывать все нотификации если окно в фокусе
		/// </summary>
		[DataMember(Name = nameof(HideAllWhenFocused), EmitDefaultValue = true)]
		public bool HideAllWhenFocused { get; set; } = true;

		/// <summary>
		/// Подготавливает параметры для отправки на сервер
		/// </summary>
		/// <param name="context"></param>
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// When every known event type is selected, the list is written as null and
			// EmitDefaultValue drops it, so types added later count as selected too.
			var isAllSelected = NotificationHelper.GetEventTypesNotifications().All(EventTypes.Contains);
			// Names are written rather than Type objects, so the stored section stays readable
			// when types are renamed in code.
			_eventTypes = isAllSelected ? null : EventTypes.Select(AnalyticsEventTypesConverter.ToEventName).ToList();
		}

		/// <summary>
		/// Формирует параметры после загрузки с сервера
		/// </summary>
		/// <param name="context"></param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// A missing list means "all selected", which mirrors the rule used when saving.
			EventTypes = _eventTypes == null
				? new ObservableCollection<Type>(NotificationHelper.GetEventTypesNotifications())
				: new ObservableCollection<Type>(AnalyticsEventTypesConverter.ToEventTypes(_eventTypes));

			// A zero or negative lifetime from storage would close the pop-up at once, so it falls
			// back to 30 seconds.
			if (LifeTime <= TimeSpan.Zero) LifeTime = TimeSpan.FromSeconds(30);

			// A stored number outside the known enum values would still cast into the enum, so it
			// is replaced with the bottom-right corner.
			if (!ValidateNotificationAlignment(Corner)) Corner = NotificationAlignment.BottomRight;
		}

		/// <summary>
		/// None is accepted here, so a stored None is kept and is not replaced.
		/// </summary>
		private static bool ValidateNotificationAlignment(NotificationAlignment alignment)
		{
			return alignment switch
			{
				NotificationAlignment.TopLeft => true,
				NotificationAlignment.TopRight => true,
				NotificationAlignment.BottomLeft => true,
				NotificationAlignment.BottomRight => true,
				NotificationAlignment.BottomCenter => true,
				NotificationAlignment.None => true,
				_ => false
			};
		}
	}
}
