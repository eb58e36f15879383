using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Default handling is set only on the last two properties, so IsServiceMode is left out when
	/// false and AppInformation when null.
	/// </summary>
	public class ServerInfo
	{
		/// <summary>
		/// Имя сервера
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Уникальный идентификатор сервера
		/// </summary>
		public string ServerID { get; set; }

		/// <summary>
		/// Версия SDK
		/// </summary>
		public string Version { set; get; }

		/// <summary>
		/// Версия Api
		/// </summary>
		public string ApiVersion { set; get; }

		/// <summary>
		/// Является ли процессорная архитектура ПК ARM
		/// </summary>
		public bool IsArm { get; set; }

		/// <summary>
		/// Платформа хостинга
		/// </summary>
		public OsPlatforms OsPlatform { get; set; }

		/// <summary>
		/// Данные о приложении
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public AppInformation AppInformation { get; set; }

		/// <summary>
		/// Если true, то программа запущена под сервисом.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
		public bool IsServiceMode { get; set; }
	}
}
