using TelreRex.Analytics.SDK.Types;


namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Содержит пользовательские данные для запроса к событиям
	/// </summary>
	public class RequestWithUserData
	{
		/// <summary>
		/// Идентификатор канала аналитики
		/// </summary>
		public int ChannelID { get; set; }

		/// <summary>
		/// Отбор событий по классу объекта, который вызвал его срабатывание
		/// </summary>
		public IncludeExcludeRule<ObjectClassType> ObjectClassTypeFilter { get; set; } 
		
		/// <summary>
		/// Параметры авторизации для веб-сокета
		/// </summary>
		public WebSocketAuthorization Authorization { get; set; }

	}
	
	/// <summary>
	/// Параметры для запроса создания потока событий
	/// </summary>
	public class RequestEventStream
	{
		/// <summary>
		/// Параметры авторизации для веб-сокета
		/// </summary>
		public WebSocketAuthorization Authorization { get; set; }
		
		/// <summary>
		/// Фильтры событий
		/// </summary>
		public EventsStreamFilter EventsStreamFilter { get; set; }
	}
}
