namespace TelreRex.Analytics.SDK
{
    /// <summary>
    /// Конфигурация для подключения к License Server в Alpr.Core.
    /// Если секция присутствует в appsettings.json, License Server клиенты
    /// будут автоматически зарегистрированы при инициализации.
    /// Если секция отсутствует - License Server не используется.
    /// </summary>
    /// <param name="Host">IP адрес или имя хоста License Server (например, localhost или 192.168.1.100). UDP порт статично фиксирован на 8765</param>
    /// <param name="Port">HTTP порт для запросов к License Server (например, 8888). Обычно репликация ведётся через этот же порт</param>
    public record AlprCoreLicenseServerConfiguration(string Host, ushort Port)
    {
        /// <summary>
        /// Создает конфигурацию из DTO
        /// </summary>
        public static AlprCoreLicenseServerConfiguration? FromDto(AlprCoreLicenseServerConfigurationDTO? dto)
        {
            // A null DTO, a null Host or Port 0 all give null, which means no license server is
            // used.
            if (dto == null || dto.Host == null || dto.Port == 0)
                return null;

            return new AlprCoreLicenseServerConfiguration(
                dto.Host,
                dto.Port
            );
        }

        /// <summary>
        /// Преобразует конфигурацию в DTO
        /// </summary>
        public AlprCoreLicenseServerConfigurationDTO ToDto()
        {
            // FromDto reads this back to an equal value only when Port is not 0 and Host is not
            // null.
            return new AlprCoreLicenseServerConfigurationDTO
            {
                Host = this.Host,
                Port = this.Port
            };
        }
    }
}
