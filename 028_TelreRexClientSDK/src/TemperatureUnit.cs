namespace TelreRex.Client.SDK;

/// <summary>
/// Возможные единицы измерения температуры
/// </summary>
public enum TemperatureUnit : int {
    Celsius,

    Fahrenheit,

    Kelvin,

    Reaumur,

    Rankine,

    Delisle,

    Newton,

    Romer
}
