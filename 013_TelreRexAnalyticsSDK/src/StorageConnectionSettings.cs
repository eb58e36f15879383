using System;
using System.ComponentModel.DataAnnotations;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Параметры для проверки соединения 
	/// </summary>
	public class StorageConnectionCheckSettings
	{
		/// <summary>
		/// Параметры соединения для проверки
		/// </summary>
		public StorageConnectionSettings StorageConnectionSettings { get; }

		/// <summary>
		/// Таймаут для проверки
		/// </summary>
		public TimeSpan TimeOut { get; }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="storageConnectionSettings">Параметры соединения</param>
		/// <param name="timeOut">Таймаут</param>
		public StorageConnectionCheckSettings(StorageConnectionSettings storageConnectionSettings, TimeSpan timeOut)
		{
			// Neither argument is checked, so a null settings object or a zero timeout is stored
			// as given.
			this.StorageConnectionSettings = storageConnectionSettings;
			// The timeout is kept as passed; no range is enforced.
			this.TimeOut = timeOut;
		}
	}

	/// <summary>
	/// Параметры соединения с сервером БД Telrerex Analytics
	/// </summary>
	public class StorageConnectionSettings
	{
		/// <summary>
		/// Адрес сервера
		/// </summary>
		[MaxLength(100)]
		public string Host { get; set; }

		/// <summary>
		/// Порт
		/// </summary>
		[Range(0,65535)]
		public int Port { get; set; }

		/// <summary>
		/// Имя пользователя
		/// </summary>
		[MaxLength(100)]
		public string UserName { get; set; }

		/// <summary>
		/// Пароль
		/// </summary>
		[MaxLength(100)]
		public string Password { get; set; }
	}
}
