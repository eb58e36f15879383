/*
 * Whitelist filter over types: IsNeed passes only types added by Allow, so a new filter passes
 * none.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public class AllowEventFilter : IElementFilter
{
    private readonly HashSet<Type> _allowed = new();

    public void Allow(Type type)
    {
        _allowed.Add(type);
    }

    public void Block(Type type)
    {
        _allowed.Remove(type);
    }

    public void BlockAll()
    {
        _allowed.Clear();
    }

    public bool IsNeed(Type type)
    {
        return _allowed.Contains(type);
    }

    /// <summary>
    /// Returns the set itself, so it shows later Allow and Block calls.
    /// </summary>
    public IEnumerable<Type> Elements() => _allowed;
}
