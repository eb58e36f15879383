namespace LicenseServer.Domain;

/// <summary>
/// Используется для указания статистики о лицензируемом модуле:
/// его лицензий и их статуса
/// </summary>
/// <param name="Installed">Количество установленных лицензий лицензируемого модуля</param>
/// <param name="Used">Количество активированных лицензий лицензируемого модуля</param>
/// <param name="Free">Количество свободных (неактивированных) лицензий лицензируемого модуля</param>
/// <param name="IsDemoMode">Это демонстрационный режим (времени и количества обработанных потоков)?</param>
public record ModuleLicensesStatus(
    uint Installed,
    uint Used,
    uint Free,
    bool IsDemoMode);
