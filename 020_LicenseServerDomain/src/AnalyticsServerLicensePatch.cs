namespace LicenseServer.Domain;

/// <summary>
/// Изменение набора лицензий сервера видеоаналитики:
/// задаётся только то, что требуется обновить (<see langword="null"/> - оставить как есть)
/// </summary>
public record AnalyticsServerLicensePatch(
    uint? MaxChannels,
    uint? MaxExternalChannels,
    IReadOnlyList<ModulesLicense>? Modules,
    IReadOnlyList<ModulesOptionLicense>? Options,
    IReadOnlyList<OperationLicense>? Operations);
