namespace TelreRex.Analytics.Core;

/// <summary>
/// The count of a class differs from the exact number that the class-counting rule asks for.
/// </summary>
public class ExactClassViolatedEvent : ClassViolatedEvent
{
}
