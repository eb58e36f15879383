using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на выдачу последних событий сделанных объектов
	/// </summary>
	public class LastFaceRecognitionRequest
	{
		/// <summary>
		/// Фильтр по камерам
		/// </summary>
		public IReadOnlyList<Marker> Markers { get; set; }

		/// <summary>
		/// Кол-во мест для подбора
		/// </summary>
		public int Count { get; set; }
	}
}
