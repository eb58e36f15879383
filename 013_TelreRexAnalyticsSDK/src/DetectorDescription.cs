namespace TelreRex.Analytics.SDK;

/// <summary>
/// Описание детектора аналитики
/// </summary>
public record DetectorDescription(
    // Определяет, сколько таких же по устройству лицензий необходимо добавить в устройство
    int LicenseCount,
    // Если причины не указаны, то по умолчанию нет ограничений
    NotSupportingDetectorReasons? NotSupportingReason = null
)
{
}
