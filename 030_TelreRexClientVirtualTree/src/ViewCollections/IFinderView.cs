namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// Stepwise search over a view: each FindNext gives the next match in the direction, FindBreak
/// starts over.
/// </summary>
public interface IFinderView
{
    object FindNext(Predicate<object> where, FindDirection direction);

    void FindBreak();
}
