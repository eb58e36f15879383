namespace TelreRex.Guardant.Domain;

/// <summary>
/// Лицензии аналитики
/// </summary>
public record AnalyticsLicenses(uint LicenseCount, IReadOnlyList<AnalyticsModule> AnalyticsModules);
