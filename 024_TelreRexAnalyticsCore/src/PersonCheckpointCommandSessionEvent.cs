namespace TelreRex.Analytics.Core;

/// <summary>
/// What the person-checkpoint sessions report: a session started or ended, or an event of one
/// changed.
/// </summary>
public abstract class PersonCheckpointCommandSessionEvent
{
}
