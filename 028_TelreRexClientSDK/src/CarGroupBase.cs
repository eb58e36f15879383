namespace TelreRex.Client.SDK;

/// <summary>
/// A group that a car filter offers: a group of the registry (CarGroup) or the unknown group.
/// </summary>
public abstract class CarGroupBase
{
}
