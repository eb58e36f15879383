namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on no gas mask detected.
/// </summary>
public class NoGasMaskDetectedEventTrigger : AutomationTrigger
{
}
