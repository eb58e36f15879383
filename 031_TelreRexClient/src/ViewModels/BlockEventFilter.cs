/*
 * Blacklist counterpart of the allow filter: IsNeed passes every type except those added by Block,
 * so a new filter passes all.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels;

public class BlockEventFilter : IElementFilter
{
    private readonly HashSet<Type> _blocked = new();

    public void Allow(Type type)
    {
        _blocked.Remove(type);
    }

    public void Block(Type type)
    {
        _blocked.Add(type);
    }

    public void AllowAll()
    {
        _blocked.Clear();
    }

    public bool IsNeed(Type type)
    {
        return !_blocked.Contains(type);
    }

    /// <summary>
    /// Lists the blocked types, not the ones that pass.
    /// </summary>
    public IEnumerable<Type> Elements()
    {
        return _blocked;
    }
}
