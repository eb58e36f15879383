namespace TelreRex.Analytics.SDK;

/// <summary>
/// Marks a trigger that filters the cars of an automation rule.
/// </summary>
public interface IAutomationTrigger
{
}
