using System;
using System.Collections.Generic;
using System.Linq;


namespace TelreRex.Client.SDK
{
	/// <summary>
	///     Качественные оповещения
	/// </summary>
	public static class NotificationHelper
	{
		/// <summary>
		/// Every call builds a new list, so callers may keep or change the result without touching
		/// the shared set.
		/// </summary>
		private static IReadOnlyList<Type> GetAllEventTypesForNotifications()
		{
			var eventTypes =
				KnownEventTypes.AllAnalyticsEventTypes
					.ToList();

			return eventTypes;
		}

		/// <summary>
		/// Позволяет получить максимальный список событий для выбора в настройках нотификации
		/// </summary>
		/// <returns></returns>
		public static IReadOnlyList<Type> GetEventTypesNotifications()
		{
			return GetAllEventTypesForNotifications();
		}

		/// <summary>
		///     Имя события для фильтрации событий, для которых нужно создавать оповещения
		/// </summary>
		/// <param name="eventTypes"></param>
		/// <returns></returns>
		public static IEnumerable<Type> GetEventTypesForNotificationsFilter(IReadOnlyList<Type> eventTypes)
		{
			// The result lists the types the user did not select, which is the inverse of the
			// selection.
			var allEventTypes = GetAllEventTypesForNotifications();
			// Except is deferred and removes duplicates, so the filter is worked out again on each
			// enumeration.
			return allEventTypes.Except(eventTypes);
		}
	}
}
