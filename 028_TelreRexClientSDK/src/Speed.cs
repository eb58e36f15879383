/*
 * Immutable speed value stored only in meters per second; the factories convert into it, and each
 * unit property multiplies back out. For example, FromKilometersPerHour(36) stores 10, and
 * KilometersPerHour reads 36 again, up to float rounding. Convert selects a property by SpeedUnit
 * and throws ArgumentOutOfRangeException for undefined values.
 */
namespace TelreRex.Client.SDK;

public readonly struct Speed
{
	private readonly float _mps;

	private Speed(float speedInMetersPerSecond) => _mps = speedInMetersPerSecond;

	public static Speed FromMetersPerSecond(float value) => new(value);

	public static Speed FromKilometersPerHour(float value) => new(value / 3.6f);

	public float MetersPerSecond => _mps;

	public float KilometersPerHour => _mps * 3.6f;

	public float FeetPerSecond => _mps * 3.28084f;

	public float MilesPerHour => _mps * 2.237136f;

	public float Knots => _mps * 1.944012f;

	public float Machs => _mps * 0.002938584f;

	public float Convert(SpeedUnit unit) => unit switch
	{
		SpeedUnit.MetersPerSecond => MetersPerSecond,
		SpeedUnit.KilometersPerHour => KilometersPerHour,
		SpeedUnit.FeetPerSecond => FeetPerSecond,
		SpeedUnit.MilesPerHour => MilesPerHour,
		SpeedUnit.Knots => Knots,
		SpeedUnit.Machs => Machs,
		_ => throw new ArgumentOutOfRangeException(nameof(unit), unit, null)
	};
}
