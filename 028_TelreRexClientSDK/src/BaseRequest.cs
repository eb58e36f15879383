namespace TelreRex.Client.SDK;

/// <summary>
/// A request (or answer) that carries the ids of events.
/// </summary>
public abstract class BaseRequest(IReadOnlyList<string> ids)
{
    public IReadOnlyList<string> Ids { get; } = ids ?? throw new ArgumentNullException(nameof(ids));
}
