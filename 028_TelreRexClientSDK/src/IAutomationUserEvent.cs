using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

/// <summary>
/// A user event (macro) of a server's automation, raised by its Id.
/// </summary>
public interface IAutomationUserEvent
{
    int Id { get; }

    string Name { get; }

    EventBehavior Behavior { get; }
}
