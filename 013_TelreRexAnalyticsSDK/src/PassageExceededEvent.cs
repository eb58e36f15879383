using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Событие о слишком частом пересечении линии. Данные события являются потоковыми. После отправки данных о слишком часом пересечении линии посредством данного события о каждом пересечении линии будут отправляться данные по нему.
	/// </summary>
	public class PassageExceededEvent : ServiceEvent
	{
		/// <summary>
		/// Событие о слишком частом пересечении линии.
		/// </summary>
		public const string EventName = "passage_exceeded";

		/// <summary>
		/// Идентификатор пересечения
		/// </summary>
		[JsonProperty("trace")]
		public string TraceId { get; set; }

		/// <summary>
		/// Количество пересечений
		/// </summary>
		[JsonProperty("count")]
		public int PassesCount { get; set; }

		/// <summary>
		/// Идентификатор канала
		/// </summary>
		[JsonProperty("channelId")]
		public int ChannelID { get; set; }

		/// <summary>
		/// Указывает, что это повторное пересечение линии, которое было зафиксировано в течение настроенного периода после последнего пересечения.
		/// </summary>
		[JsonProperty("isRepeated")]
		public bool IsRepeatedPassage { get; set; }

		/// <summary>
		/// Конструктор
		/// </summary>
		public PassageExceededEvent()
		{
			// The constructor sets the type name. The fields below keep their wire names, such as
			// "channelId" and "isRepeated".
			this.Event = EventName;
		}
	}
}
