namespace TelreRex.Analytics.SDK;

/// <summary>
/// Base of the plate triggers that also filter on the direction a vehicle moves.
/// </summary>
public abstract class DirectionTrigger : AutomationTrigger
{
    public MovingDirection Direction { get; set; }
}
