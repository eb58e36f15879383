using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Параметры запроса открыть парковку
	/// </summary>
	public class OpenParkingRequest
	{
		/// <inheritdoc cref="ParkingEvent.ParkingID"/>
		[JsonProperty("parking")]
		public string ParkingID { get; set; }

		/// <inheritdoc cref="ParkingEvent.Number"/>
		[JsonProperty("number")]
		public string Number { get; set; }

		/// <inheritdoc cref="ParkingEvent.Country"/>
		[JsonProperty("country")]
		public string Country { get; set; }

		/// <inheritdoc cref="ParkingEvent.Enter"/>
		[JsonProperty("enter")]
		public ParkingEventProperties Enter { get; set; }
	}

	/// <summary>
	/// Параметры запроса закрыть парковку
	/// </summary>
	public class CloseParkingRequest
	{
		/// <summary>
		/// Идентификатор парковки
		/// </summary>
		[JsonProperty("id")]
		public string ID { get; set; }

		/// <inheritdoc cref="ParkingEvent.Exit"/>
		[JsonProperty("exit")]
		public ParkingEventProperties Exit { get; set; }
	}

	/// <summary>
	/// Параметры запроса закрыть парковку
	/// </summary>
	public class CloseAllParkingRequest
	{
		/// <inheritdoc cref="ParkingEvent.Exit"/>
		[JsonProperty("exit")]
		public DateTime ExitTime { get; set; }

		/// <inheritdoc cref="GetParkingRequest.Parkings"/>
		[JsonProperty("parkings")]
		public IReadOnlyList<string> Parkings { get; set; }
	}

	/// <summary>
	/// Запрос активных парковок
	/// </summary>
	public class GetActiveParkingRequest
	{
		/// <summary>
		/// Идентификаторы парковок
		/// </summary>
		[JsonProperty("parkings")]
		public List<string> Parkings { get; set; }
	}
}
