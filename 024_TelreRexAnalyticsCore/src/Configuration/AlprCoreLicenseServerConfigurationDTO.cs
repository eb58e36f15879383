namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// DTO конфигурация для подключения к License Server (для deserial JSON)
    /// </summary>
    /// <remarks>UDP порт статично фиксирован на 8765</remarks>
    public sealed class AlprCoreLicenseServerConfigurationDTO
    {
        /// <summary>
        /// IP адрес или имя хоста License Server
        /// </summary>
        public string? Host { get; set; }

        /// <summary>
        /// HTTP порт для запросов к License Server
        /// </summary>
        public ushort Port { get; set; }
    }
}
