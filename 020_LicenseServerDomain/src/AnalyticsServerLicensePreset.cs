namespace LicenseServer.Domain;

/// <summary>
/// Представляет собой набор лицензий,
/// который можно задействовать для более быстрой конфигурации сервера видеоаналитики
/// </summary>
/// <param name="Id">Идентификатор</param>
/// <param name="Name">Название</param>
/// <param name="License">Набор лицензий, который был создан</param>
public record AnalyticsServerLicensePreset(Guid Id, string Name, AnalyticsServerLicense License);

/// <summary>
/// Запрос на добавление нового набора лицензий.
/// С их помощью для более быстрой конфигурации сервера видеоаналитики
/// </summary>
/// <param name="Name">Название</param>
/// <param name="License">Набор лицензий, который требуется добавить</param>
public record AddAnalyticsServerLicensePresetRequest(string Name, AnalyticsServerLicense License);

/// <summary>
/// Запрос на обновление набора лицензий по его идентификатору.
/// С их помощью для более быстрой конфигурации сервера видеоаналитики
/// </summary>
/// <param name="Name">
/// Новое название набора лицензий
/// (<see langword="null"/> - если оно не должно обновляться)
/// </param>
/// <param name="License">
/// Набор лицензий, который требуется обновить
/// (<see langword="null"/> - если обновлять его не нужно)
/// </param>
public record UpdateAnalyticsServerLicensePresetRequest(string? Name, AnalyticsServerLicensePatch? License);
