namespace TelreRex.Client.SDK;

/// <summary>
/// A colour that a car filter offers: a colour of the registry (CarColor) or the unknown colour.
/// </summary>
public abstract class CarColorBase
{
}
