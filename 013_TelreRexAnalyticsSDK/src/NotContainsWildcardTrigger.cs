namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on not contains wildcard.
/// </summary>
public class NotContainsWildcardTrigger : AutomationTrigger
{
    /// <summary>
    /// A pattern with * and ? that the recognised text must not contain.
    /// </summary>
    public string WildcardPattern { get; set; }
}
