using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Данные для добавления групп парковок
	/// </summary>
	public class AddParkingGroup
	{
		/// <summary>
		/// Имя парковки
		/// </summary>
		[JsonProperty("name")]
		public string Name { get; set; }
	}

	/// <summary>
	/// Группа парковок
	/// </summary>
	public class ParkingGroup: AddParkingGroup
	{
		/// <summary>
		/// Идентификатор группы
		/// </summary>
		[JsonProperty("id")]
		public string ID { get; set; }
	}

	/// <summary>
	/// Данные для модификации группы парковок
	/// </summary>
	public class ModifyParkingGroup
	{
		/// <summary>
		/// Идентификатор группы
		/// </summary>
		[JsonProperty("id")]
		public string ID { get; set; }

		/// <summary>
		/// Модифицируемые свойства
		/// </summary>
		[JsonProperty("modify")]
		public AddParkingGroup Modify { get; set; }
	}
}
