using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Базовый класс для всех запросов
    /// </summary>
    public abstract class VersionedRequest
    {
        /// <summary>
        /// Номер версии на стороне клиента
        /// </summary>
        [JsonProperty("Version")]
        public int Version { get; set; }
    }
}
