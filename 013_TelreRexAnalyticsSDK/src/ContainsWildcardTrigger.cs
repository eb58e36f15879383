namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on contains wildcard.
/// </summary>
public class ContainsWildcardTrigger : AutomationTrigger
{
    /// <summary>
    /// A pattern with * and ? that the recognised text must contain.
    /// </summary>
    public string WildcardPattern { get; set; }
}
