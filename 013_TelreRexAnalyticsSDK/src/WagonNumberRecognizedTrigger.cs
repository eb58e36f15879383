namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on wagon number recognized.
/// </summary>
public class WagonNumberRecognizedTrigger : AutomationTrigger
{
    /// <summary>
    /// The wagon number to match.
    /// </summary>
    public string Number { get; set; }
}
