using System;
using System.Drawing;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Базовый класс для оповещения e появлениях
	/// </summary>
	public abstract class AnalyticsAppearance : IAnalyticsEntity
	{
		/// <summary>
		/// Идентификатор события
		/// </summary>
		public string ID { get; set; }

		/// <summary>
		/// Отметка времени начала появления объекта
		/// </summary>
		public DateTime StartTime { get; set; }

		/// <summary>
		/// Отметка времени окончания появления объекта
		/// </summary>
		public DateTime EndTime { get; set; }

		/// <summary>
		/// Область расположения объекта в кадре
		/// </summary>
		public RectangleF Region { get; set; }

		/// <summary>
		/// Маркер камеры, которая занесла данное событие в базу данных
		/// </summary>
		public Marker SourceMarker { get; set; }

		/// <summary>
		/// Маркер, указывающий на сервер, на котором сохранено событие
		/// </summary>
		public Marker ServerMarker { get; set; }
	}
}
