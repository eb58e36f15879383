namespace LicenseServer.Domain;

/// <summary>
/// Результат обнаружения ключей лицензий
/// </summary>
/// <param name="Dongles">Коллекция обнаруженных ключей лицензий</param>
/// <param name="Errors">Коллекция ошибок, возникших по время обнаружения ключей лицензий</param>
/// <typeparam name="T">
/// Конкретный тип,
/// который унаследован от базового типа - информации о ключе лицензий <see cref="DongleCommonInfo"/>
/// </typeparam>
public record DonglesDiscoveryResult<T>(IReadOnlyList<T> Dongles, IReadOnlyList<string> Errors)
    where T : DongleCommonInfo;
