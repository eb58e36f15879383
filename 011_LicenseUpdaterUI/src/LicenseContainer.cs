using System.IO;
using System.Text.Json;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Файл лицензии: описание сервера, для которого она выписана, и текст лицензии, который
	/// передаётся серверу как есть. Файл хранит их в JSON; проверяет лицензию сам сервер.
	/// </summary>
	public class LicenseContainer
	{
		public ServerDescription ServerDescription { get; set; }

		public string License { get; set; }

		public static LicenseContainer Decode(string text)
		{
			var container = JsonSerializer.Deserialize<LicenseContainer>(text);
			if (container?.ServerDescription == null || string.IsNullOrEmpty(container.License))
				throw new InvalidDataException("В файле нет описания сервера или лицензии.");
			return container;
		}
	}
}
