namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на поиск событий с распознанными вагонами
	/// </summary>
	public class FindWagonEventsRequest : FindNumberEventsRequest
	{
	}

	/// <summary>
	/// Events are typed as WagonNumberEvent and may be null if the server sends none.
	/// </summary>
	public class GetWagonEventsResponse
	{
		/// <summary>
		/// Результирующие события
		/// </summary>
		public System.Collections.Generic.IReadOnlyList<WagonNumberEvent> Events { get; set; }
	}
}
