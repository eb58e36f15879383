using System;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// One bucket of a counter report, for example 10:00 to 10:15 with 12 in and 9 out.
	/// </summary>
	public class CounterIntervalReport
	{
		/// <summary>
		/// Время начала интервала за которые получен отчет
		/// </summary>
		public DateTime IntervalFrom { get; set; }

		/// <summary>
		/// Время окончания интервала за которые получен отчет
		/// </summary>
		public DateTime IntervalTo { get; set; }

		/// <summary>
		/// Количество объектов, войдевших в зону детектирования за интервал
		/// </summary>
		public int IntervalInCount { get; set; }

		/// <summary>
		/// Количество объектов, вышедших из зоны детектирования за интервал
		/// </summary>
		public int IntervalOutCount { get; set; }
	}
}
