using Newtonsoft.Json;
using System;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Класс описывающий события сервера
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public abstract class ServiceEvent
	{
		/// <summary>
		/// Событие
		/// </summary>
		public const string EventTypeJsonPropertyName = "event";

		/// <summary>
		/// Событие
		/// </summary>
		[JsonProperty(EventTypeJsonPropertyName)]
		public string Event { get; protected set; }

		/// <summary>
		/// Id 
		/// </summary>
		[JsonProperty("id")]
		public string ID { get; set; }

		/// <summary>
		/// Время сервера
		/// </summary>
		[JsonProperty("timestamp")]
		public DateTime Timestamp { get; set; }
	}
}
