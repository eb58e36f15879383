namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Запрошенные настройки AccessModule (GET).
    /// Подмножество CommonAISettings, которые нужны для отображения управления доступом.
    /// </summary>
    public class AccessSettingsRequest
    {
        /// <summary>
        /// Only these three flags are returned for the access-control view; other CommonAISettings
        /// fields are not part of this response.
        /// </summary>
        public bool RequireOperatorsDb { get; set; }
        public bool RequireOperators { get; set; }
        public bool RequireUsers { get; set; }
    }
}
