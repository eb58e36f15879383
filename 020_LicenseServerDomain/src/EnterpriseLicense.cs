namespace LicenseServer.Domain;

/// <summary>
/// Реализация содержания лицензионного файла Telrerex Enterprise
/// </summary>
/// <param name="ChannelsCount">Количество каналов для которых активировано поступление данных</param>
/// <param name="ChannelsReservationCount">Количество каналов, для которых активировано резервирование данных</param>
/// <param name="UserActionsLoggingCount">Количество данных о событиях действий пользователей</param>
/// <param name="EventHandlingCount">Количество данных о событиях действий для инициации других действий</param>
public record EnterpriseLicense(
    uint ChannelsCount, uint ChannelsReservationCount, uint UserActionsLoggingCount, uint EventHandlingCount
);
