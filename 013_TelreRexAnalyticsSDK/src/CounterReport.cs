using System.Collections.Generic;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Keeps the originating request alongside its per-interval results.
	/// </summary>
	public class CounterReport
	{
		/// <summary>
		/// Запрос на выборку данных
		/// </summary>
		public CounterReportRequest Request { get; set; }

		/// <summary>
		/// Результаты запроса на выборку данных
		/// </summary>
		public List<CounterIntervalReport> Results { get; set; }
	}
}
