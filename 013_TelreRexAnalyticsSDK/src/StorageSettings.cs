namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Параметры подключения к БД
	/// </summary>
	public class StorageSettings
	{
		/// <summary>
		/// Параметры подключения
		/// </summary>
		public StorageConnectionSettings Connection { get; set; }

		/// <summary>
		/// Настройки сохранения
		/// </summary>
		[System.Diagnostics.CodeAnalysis.MaybeNull]
		public StorageStoreSettings Store { get; set; }
	}
}
