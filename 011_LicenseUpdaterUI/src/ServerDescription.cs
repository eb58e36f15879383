using System;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Сведения о сервере, прочитанные по соединению обновления или записанные в файле лицензии.
	/// </summary>
	public class ServerDescription
	{
		public string Inn { get; set; }

		public Version Version { get; set; }

		public string Sticker { get; set; }

		public string RKey { get; set; }

		public int HPro { get; set; }

		public int VideoInputs { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Лицензия подходит серверу, для которого выписана: совпадают ИНН, наклейка, ключ и номер
		/// HASP. Имя, версия и число входов могут измениться после выписки.
		/// </summary>
		public bool IsCompatible(ServerDescription licensed)
		{
			return licensed != null &&
				Inn == licensed.Inn &&
				Sticker == licensed.Sticker &&
				RKey == licensed.RKey &&
				HPro == licensed.HPro;
		}
	}
}
