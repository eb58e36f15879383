using System.Collections.Generic;

using TelreRex.Client.SDK.Events;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Появления ГСЗ по отдельному VMDA
	/// </summary>
	public class LicensePlateAppearance : NumberAppearance
	{
		/// <summary>
		/// Сцена с автомобилем
		/// </summary>
		public PhotoWithData SceneFrame { get; set; }

		/// <summary>
		/// Кадры с номерами (35 usc один кадр, остальные кадры с другими ГСЗ с тем-же ID)
		/// </summary>
		public List<PhotoWithData> NumberFrames { get; set; }

		/// <summary>
		/// Бла ли изменена информация
		/// </summary>
		public bool WasModified { get; set; }

		/// <summary>
		/// Состояние номеров
		/// </summary>
		public RecognitionState State { get; set; }

		/// <summary>
		/// Страна
		/// </summary>
		public string Country { get; set; }

		/// <summary>
		/// Идентификатор машины
		/// </summary>
		public string CarID { get; set; }

		/// <summary>
		/// Тип машины по классификатору
		/// </summary>
		public ObjectClassType ClassType { get; set; }
	}

	/// <summary>
	/// Ответ от сервера о появлениях групп ГСЗ
	/// </summary>
	public class LicensePlateAppearanceResponse
	{
		/// <summary>
		/// Появления
		/// </summary>
		public IReadOnlyList<LicensePlateAppearance> Appearances { get; set; }
	}
}
