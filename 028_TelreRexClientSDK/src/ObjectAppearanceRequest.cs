using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на поиск появлений объектов
	/// </summary>
	public class ObjectAppearanceRequest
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
		/// Требуемые люди
		/// </summary>
		public PersonFilter PersonFilter { get; set; }

		/// <summary>
		/// Требуемая наличия масок
		/// </summary>
		public IReadOnlyList<bool?> HasMask { get; set; }

		/// <summary>
		/// Требуемый пол
		/// </summary>
		public IReadOnlyList<Gender> Gender { get; set; }

		/// <summary>
		/// Требуемые эмоции
		/// </summary>
		public IReadOnlyList<Emotion> Emotion { get; set; }

		/// <summary>
		/// Возраст от
		/// </summary>
		public int AgeFrom { get; set; }

		/// <summary>
		/// Возраст до
		/// </summary>
		public int AgeTo { get; set; }

		/// <summary>
		/// Фильтр по камерам
		/// </summary>
		public IReadOnlyList<Marker> Markers { get; set; }
	}
}
