namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Настройки хранилища датасета (БД или папка на диске)
    /// </summary>
    public class CatalogStoreSettings
    {
        /// <summary>
        /// Путь к папке, либо к базе данных
        /// </summary>
        public string Url { get; set; }
    }
}
