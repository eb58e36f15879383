namespace LicenseServer.Domain;

/// <summary>
/// Реализация содержания лицензионного файла Telrerex Middleware
/// </summary>
/// <param name="ChannelsCount">Количество каналов для которых активировано поступление данных</param>
/// <param name="TriggersCount">Количество областей интереса для детекции движения</param>
/// <param name="RadarsCount">Количество настроек для обработки сигналов с радиолокационных систем</param>
/// <param name="UserActionsLoggingCount">Количество данных о состоянии событий действий пользователей</param>
/// <param name="EventHandlingCount">Количество данных о состоянии событий действий для инициации других действий</param>
/// <param name="TrackingModulesCount">Количество активных модулей трекинга</param>
/// <param name="TrassirServersCount">Количество активных Trassir серверов</param>
public record MiddlewareLicense(
    uint ChannelsCount,
    uint TriggersCount,
    uint RadarsCount,
    uint UserActionsLoggingCount,
    uint EventHandlingCount,
    uint TrackingModulesCount,
    uint TrassirServersCount
);
