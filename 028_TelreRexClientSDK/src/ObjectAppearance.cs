using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Появление людей
	/// </summary>
	public class ObjectAppearance : IAnalyticsEntity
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
		/// Набор фотографий выделенного объекта
		/// </summary>
		public IReadOnlyList<PhotoWithData> Frames { get; set; }

		/// <summary>
		/// Данные распознавания лица
		/// </summary>
		public FaceRecognitionData Recognition { get; set; }

		/// <summary>
		/// Данные оценки лица
		/// </summary>
		public FaceEstimationData Estimation { get; set; }

		/// <summary>
		/// Данные извлечения атрибутов лица
		/// </summary>
		public FaceAttributesData Attributes { get; set; }

		/// <summary>
		/// Были ли данные исправлены вручную или нет
		/// </summary>
		public bool HasBeenFixed { get; set; }

		/// <summary>
		/// Маркер события на клиенте
		/// </summary>
		public Marker SourceMarker { get; set; }

		/// <summary>
		/// Маркер события на сервере
		/// </summary>
		public Marker ServerMarker { get; set; }

		/// <summary>
		/// Уникальность лица
		/// </summary>
		public UniqueReportProperties Unique { get; set; }

		/// <summary>
		/// Ложное событие
		/// </summary>
		public bool IsFake { get; set; }
	}

	/// <summary>
	/// Свойства уникальности
	/// </summary>
	public class UniqueReportProperties
	{
		/// <summary>
		/// Является ли человек уникальным
		/// </summary>
		public bool IsUnique { get; set; }

		/// <summary>
		/// Есть ли человек в списке исключений или нет
		/// </summary>
		public bool IsInExclusionList { get; set; }
	}
}
