namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on pet detected.
/// </summary>
public class PetDetectedTrigger : AutomationTrigger
{
}
