/*
 * Immutable temperature stored only in Celsius, with every other scale computed from it on read;
 * Rankine goes through Kelvin. For example, 0 °C gives 32 °F, 273.15 K and 491.67 °R. Convert
 * selects a property by TemperatureUnit and throws ArgumentOutOfRangeException for undefined
 * values.
 */
namespace TelreRex.Client.SDK;

public readonly struct Temperature
{
	private readonly float _centigrade;

	private Temperature(float centigrade) => _centigrade = centigrade;

	public static Temperature FromCelsius(float value) => new(value);

	public float Celsius => _centigrade;

	public float Fahrenheit => _centigrade * 1.8f + 32.0f;

	public float Kelvin => _centigrade + 273.15f;

	public float Reaumur => _centigrade * 0.8f;

	public float Rankine => Kelvin * 1.8f;

	/// <summary>
	/// Delisle runs opposite to Celsius: 100 °C gives 0, and 0 °C gives 150.
	/// </summary>
	public float Delisle => (100 - _centigrade) * 1.5f;

	public float Newton => _centigrade * 0.33f;

	public float Romer => _centigrade * 0.525f + 7.5f;

	public float Convert(TemperatureUnit unit) => unit switch
	{
		TemperatureUnit.Celsius => Celsius,
		TemperatureUnit.Fahrenheit => Fahrenheit,
		TemperatureUnit.Kelvin => Kelvin,
		TemperatureUnit.Reaumur => Reaumur,
		TemperatureUnit.Rankine => Rankine,
		TemperatureUnit.Delisle => Delisle,
		TemperatureUnit.Newton => Newton,
		TemperatureUnit.Romer => Romer,
		
		_ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null)
	};
}
