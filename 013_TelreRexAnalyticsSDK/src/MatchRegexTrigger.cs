namespace TelreRex.Analytics.SDK;

/// <summary>
/// Automation trigger on match regex.
/// </summary>
public class MatchRegexTrigger : AutomationTrigger
{
    /// <summary>
    /// A regular expression that the recognised text must match.
    /// </summary>
    public string RegexPattern { get; set; }
}
