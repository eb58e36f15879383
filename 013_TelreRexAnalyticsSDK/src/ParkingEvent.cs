using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Direction is nullable and stays null when the JSON has no "direction".
	/// </summary>
	public class ParkingEntrance
	{
		[JsonProperty("direction")]
		public MovingDirection? Direction { get; set; }
	}
	
	/// <summary>
	/// Событие въезда на парковку
	/// </summary>
	public class ParkingEnterEvent : ParkingEvent
	{
		/// <inheritdoc cref="ServiceEvent.Event"/>
		public const string EventName = "enter_parking";

		/// <summary>
		/// Default constructor
		/// </summary>
		public ParkingEnterEvent()
		{
			// The event name is fixed by the constructor, because Event has only a protected
			// setter.
			this.Event = EventName;
		}
	}

	/// <summary>
	/// Событие выезда с парковки
	/// </summary>
	public class ParkingExitEvent : ParkingEvent
	{
		/// <inheritdoc cref="ServiceEvent.Event"/>
		public const string EventName = "exit_parking";
	
		/// <summary>
		/// Default constructor
		/// </summary>
		public ParkingExitEvent()
		{
			// Sets "exit_parking" so that serialized exit events can be told apart from enter
			// events by the "event" field.
			this.Event = EventName;
		}
	}

	/// <summary>
	/// Событие въезда на парковку/с парковки
	/// </summary>
	public abstract class ParkingEvent : ServiceEvent
	{
		/// <summary>
		/// Идентификатор парковки
		/// </summary>
		[JsonProperty("parking")]
		public string ParkingID { get; set; }

		/// <summary>
		/// Регистрационный номер ТС
		/// </summary>
		[JsonProperty("number")]
		public string Number { get; set; }

		/// <summary>
		/// Страна производства ТС
		/// </summary>
		[JsonProperty("country")]
		public string Country { get; set; }

		/// <summary>
		/// Информация о въезде при завершении парковки
		/// </summary>
		[JsonProperty("enter", NullValueHandling = NullValueHandling.Ignore)]
		public ParkingEventProperties Enter { get; set; }

		/// <summary>
		/// Информация о выезде
		/// </summary>
		[JsonProperty("exit", NullValueHandling = NullValueHandling.Ignore)]
		public ParkingEventProperties Exit { get; set; }
	}

	/// <summary>
	/// Информация о парковке
	/// </summary>
	public class ParkingEventProperties
	{
		/// <summary>
		/// Идентификатор канала
		/// </summary>
		[JsonProperty("channel", NullValueHandling = NullValueHandling.Ignore)]
		public string Channel { get; set; }

		/// <summary>
		/// Метка времени с UTC смещением
		/// </summary>
		[JsonProperty("timestamp")]
		public DateTime Timestamp { get; set; }

		/// <summary>
		/// Путь до лога с трейсами
		/// </summary>
		[JsonProperty("trace", NullValueHandling = NullValueHandling.Ignore)]
		public string TraceID { get; set; }
	}

	/// <summary>
	/// Параметры запроса для поиска парковок на сервере
	/// </summary>
	public class FindParkingRequest
	{
		/// <summary>
		/// Дата и время UTC от которых искать парковки на сервере
		/// Если null то начало давно
		/// </summary>
		[JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? StartTime { get; set; }

		/// <summary>
		/// Дата и время UTC до которых искать парковки на сервере
		/// Если null то до сейчас
		/// </summary>
		[JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public DateTime? EndTime { get; set; }

		/// <summary>
		/// Идентификаторы парковок по которым делается отбор
		/// </summary>
		[JsonProperty("parkings", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public System.Collections.Generic.IReadOnlyList<string> Parkings { get; set; }

		/// <summary>
		/// Регистрационные номера ТС по которым делается отбор
		/// </summary>
		[JsonProperty("numbers", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public System.Collections.Generic.IReadOnlyList<string> Numbers { get; set; }

		/// <summary>
		/// Страна производства TС
		/// </summary>
		[JsonProperty("country", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Country { get; set; }

		/// <summary>
		/// Указывает, что события эти события нужно отсортировать по убыванию
		/// </summary>
		[JsonProperty("descending", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool? OrderByDescending { get; set; }

		/// <summary>
		/// Ограничивает кол-во парковок
		/// </summary>
		[JsonProperty("count", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public int? Count { get; set; }

		/// <summary>
		/// Идентификатор трейса в логе
		/// </summary>
		[JsonProperty("trace", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Guid? TraceID { get; set; }
	}

	/// <summary>
	/// Результат поиска парковок
	/// </summary>
	public class FindParkingResponse
	{
		/// <summary>
		/// Идентификаторы найденных парковок на сервере
		/// </summary>
		[JsonProperty("parkings")]
		public System.Collections.Generic.IReadOnlyList<string> Parkings { get; set; }
	}

	/// <summary>
	/// Параметры запроса для получения списка событий
	/// </summary>
	public class GetParkingRequest
	{
		/// <summary>
		/// Искомые идентификаторы парковок
		/// </summary>
		[JsonProperty("parkings")]
		public System.Collections.Generic.IReadOnlyList<string> Parkings { get; set; }
	}

	/// <summary>
	/// Получаемый результат запроса событий
	/// </summary>
	public class GetParkingResponse
	{
		/// <summary>
		/// Полученные события
		/// </summary>
		[JsonProperty("parkings")]
		public System.Collections.Generic.IReadOnlyList<ParkingEvent> Parkings { get; set; }
	}
}
