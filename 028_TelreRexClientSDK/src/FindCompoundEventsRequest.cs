using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос к чату для поиска событий
	/// </summary>
	public class FindCompoundEventsRequest
	{
		/// <summary>
		/// Начало интервала, если не указано - начало всех записей
		/// </summary>
		public DateTime? StartTime { get; set; }

		/// <summary>
		/// Конец интервала, если не указано - конец всех записей
		/// </summary>
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// Условия. Строчные
		/// </summary>
		public IReadOnlyList<string> Conditions { get; set; }

		/// <summary>
		/// Кол-во найденных событий
		/// </summary>
		public int? Count { get; set; }
	}
}
