namespace TelreRex.Client.SDK;

/// <summary>
/// Возможные единицы измерения скорости
/// </summary>
public enum SpeedUnit : int {
    MetersPerSecond,
    KilometersPerHour,
    FeetPerSecond,
    MilesPerHour,
    Knots,
    Machs
}
