using System;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Asks for counter totals between DateTimeFrom and DateTimeTo, split into buckets of Interval
	/// length.
	/// </summary>
	public class CounterReportRequest
	{
		/// <summary>
		/// May be null; nothing here checks it or the date range.
		/// </summary>
		public string? ChannelID { get; set; }

		/// <summary>
		/// Дата и время начала интервала запроса
		/// </summary>
		public DateTime DateTimeFrom { get; set; }

		/// <summary>
		/// Дата и время окончания интервала запроса
		/// </summary>
		public DateTime DateTimeTo { get; set; }

		/// <summary>
		/// Интервал времени, за который необходимо получить отчет
		/// </summary>
		public TimeSpan Interval { get; set; }
	}
}
