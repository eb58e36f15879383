namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Представляет службу API SDK.
    /// </summary>
    public interface IApi
    {
        /// <summary>Возвращает действующий экземпляр службы.</summary>
        /// <typeparam name="T">Тип запрашиваемого сервиса.</typeparam>
        ///
        /// <returns>Экземпляр сервиса.</returns>
        T GetService<T>();

        /// <summary>
        /// Подключает к SDK необходимые службы.
        /// </summary>
        void Build();

        /// <summary>Обнаруживает карты устройств и запускает десятки потоков для них.</summary>
        void Serve();

        /// <summary>Останавливает SDK.</summary>
        void Stop();

        /// <summary>Если истина, то другие программы будут видеть этот продукт в локальной сети, а также видит его.</summary>
        bool IsServiceDiscoveryEnabled { get; set; }
    }
}
