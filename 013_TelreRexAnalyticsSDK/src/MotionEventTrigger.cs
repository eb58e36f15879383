namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on motion.
/// </summary>
public class MotionEventTrigger : AutomationTrigger
{
    /// <summary>
    /// The classes of moving objects that fire the rule.
    /// </summary>
    public ObjectClassType ClassType { get; set; }
}
