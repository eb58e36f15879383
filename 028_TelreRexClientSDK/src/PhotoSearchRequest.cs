using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на поиски объектов по фотографии
	/// </summary>
	public class PhotoSearchRequest
	{
		/// <summary>
		/// Начало интервала поиска
		/// </summary>
		public DateTime StartTime { get; set; }

		/// <summary>
		/// Конец интервала поиска
		/// </summary>
		public DateTime EndTime { get; set; }

		/// <summary>
		/// Фотография с объектом
		/// </summary>
		public byte[] Photo { get; set; }

		/// <summary>
		/// Максимально требуемый порог уверенности, при сравнении не должны выдаваться данные с порогом выше это значения
		/// </summary>
		public int Confidence { get; set; } = 0;

		/// <summary>
		/// Фильтр по камерам
		/// </summary>
		public IReadOnlyList<Marker> Markers { get; set; }

		/// <summary>
		/// Включать в результат фотографии
		/// </summary>
		public bool? WithImages { get; set; }
	}
}
