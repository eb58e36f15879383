namespace TelreRex.Client.VirtualTree.ViewCollections;

/// <summary>
/// Collects selection changes between Begin and End; batches may nest, and SelectionChangeEnded is
/// raised once, when the outermost End is reached. Changes keep their order, so a wrapper selected
/// and then deselected in one batch ends deselected.
/// </summary>
public class SelectionChangedTracker<T>
{
    private readonly List<SelectionChange<T>> _changes = new();
    private int _depth;

    public event EventHandler<IList<SelectionChange<T>>>? SelectionChangeEnded;

    public bool IsTracking => _depth > 0;

    /// <summary>
    /// The changes of the current batch, or of the last one until the next batch begins.
    /// </summary>
    public IList<SelectionChange<T>> Changes => _changes;

    public void Begin(SelectionChangeSource source)
    {
        if (_depth++ == 0)
        {
            _changes.Clear();
        }
    }

    /// <summary>
    /// Outside a batch there is nothing to collect into, and the change is not recorded.
    /// </summary>
    public void SelectionChanged(SelectionChangeSource source, ISelectableDecorator<T> wrapper, bool selected)
    {
        if (IsTracking)
        {
            _changes.Add(new SelectionChange<T>(wrapper, selected ? SelectionState.Selected : SelectionState.Deselected));
        }
    }

    public void End()
    {
        if (_depth == 0)
        {
            return;
        }

        if (--_depth == 0)
        {
            SelectionChangeEnded?.Invoke(this, _changes);
        }
    }
}
