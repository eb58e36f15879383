/*
 * Presents a tree of T values as one flat, observable list of row decorators. The list holds the
 * expanded rows in depth-first order, with siblings sorted by the order manager's comparer; when a
 * filter is set, it holds every row that matches or has a matching descendant. A hidden root
 * decorator holds the top-level items. Each row's child-collection and expand events are turned
 * into Add, Remove, Move, Replace or Reset notifications at the matching flat index. Selection
 * changes are batched through a SelectionChangedTracker and published when a batch ends. IList
 * writes are routed to the rows' parent nodes, whose events then update the flat list.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

using TelreRex.Client.VirtualTree.ViewCollections.Managers;

namespace TelreRex.Client.VirtualTree.ViewCollections;

internal class HierarchyCollectionDecorator<T> : IList<HierarchyElementDecorator<T>>,
    IReadOnlyList<HierarchyElementDecorator<T>>, IList,
    INotifyCollectionChanged, INotifyPropertyChanged, IOrderedView, IFilterView,
    IHierarchyManager, IExpandableManager, IHierarchySelectionManager<T>, IFinderView
{
    /// <summary>
    /// Selected rows as of the last ended tracker batch; it is changed only in SyncronizeSelection,
    /// so inside an open batch it still shows the previous selection.
    /// </summary>
    private readonly HashSet<ISelectableDecorator<T>> _selectedWrappers = new();

    private readonly HierarchyElementDecorator<T> _sourceRoot;
    private readonly Func<T, IList<T>> _getChildren;
    private readonly IOrderManager<T> _orderManager;
    private readonly IExpandManager _expandManager;

    private readonly SelectionChangedTracker<T> _selectionChangeTracker;

    /// <summary>
    /// The flat list of visible rows that every IList member reads. It is null only until the
    /// constructor's Refresh call, hence the null-forgiving reads elsewhere.
    /// </summary>
    private List<HierarchyElementDecorator<T>>? _shadowList;

    /// <summary>
    /// The most recently selected row; in Single mode it is the one row whose selection gets
    /// cleared when another row is selected.
    /// </summary>
    private ISelectableDecorator<T>? _selectedWrapper;

    private readonly SortDescriptionCollection _sortDefinitions;

    /// <summary>
    /// Kept across FindNext calls so each call continues from the last hit; reset to null by
    /// FindBreak and Refresh.
    /// </summary>
    private ISearchEnumerator? _findEnumerator;
    private Predicate<object>? _filter;

    /// <summary>
    /// A private lock object handed out for ICollection; the class itself never locks on it.
    /// </summary>
    public object SyncRoot { get; } = new();

    public HierarchyCollectionDecorator(IList<T> source,
        Func<T, IList<T>> getChildren,
        IOrderManager<T> order,
        IExpandManager expand
    )
    {
        _orderManager = order;
        _expandManager = expand;
        _getChildren = getChildren;

        _selectionChangeTracker = new SelectionChangedTracker<T>();
        _selectionChangeTracker.SelectionChangeEnded += _selectionChangeTracker_SelectionChangeEnded!;

        // Hidden root with depth -1 so that top-level items get depth 0; it never appears in the
        // flat list itself. Its own children are read from source.
        _sourceRoot = new HierarchyRootElementDecorator<T>(default!, null, -1,
            p => object.Equals(p, default(T)) ? source : _getChildren(p));
        // Selection changes of items are received through the root's IsSelectedChanged event and
        // routed to ItemsSelectedChangedHandler.
        _sourceRoot.IsSelectedChanged += ItemsSelectedChangedHandler;

        _sortDefinitions = new SortDescriptionCollection();

        // WPF's SortDescriptionCollection is observable, so this subscription is made and sort
        // edits reach the order manager.
        if (_sortDefinitions is INotifyCollectionChanged obsDefs)
        {
            obsDefs.CollectionChanged += OnSortDescriptionsChanged;
        }

        foreach (var item in source)
        {
            // Top-level items get depth 0 and the root as their parent; deeper levels are reached
            // through getChildren.
            _sourceRoot.Add(new HierarchyElementDecorator<T>(item, _sourceRoot, 0, _getChildren));
        }

        // The root always reports itself expanded and ignores this write, so items added later to
        // an empty source still reach the flat list.
        if (_sourceRoot.CanExpanded)
        {
            _sourceRoot.IsExpanded = true;
        }

        // Builds the flat list and raises Reset before the root and source subscriptions below
        // exist, so the initial build raises no per-item events.
        Refresh();

        _sourceRoot.CollectionChanged += ItemCollectionChanged;

        // Items added to or removed from source later reach the root as a node's own children do.
        if (source is INotifyCollectionChanged observableSource)
        {
            observableSource.CollectionChanged += _sourceRoot.OnSourceCollectionChanged;
        }
    }

    /// <summary>
    /// Only passes the new sort descriptions to the order manager; this method does not rebuild or
    /// reorder the flat list itself.
    /// </summary>
    private void OnSortDescriptionsChanged(object? sender, NotifyCollectionChangedEventArgs e) =>
        _orderManager.UpdateCurrentComparer(_sortDefinitions!);

    /// <summary>
    /// Rows in the flat list are hooked so that expanding a row or changing its children updates
    /// the flat list; a null row is ignored.
    /// </summary>
    private void AddHandler(HierarchyElementDecorator<T>? item)
    {
        if (item == default)
        {
            return;
        }

        item.IsExpandChanged += ExpandedChangedHandler;
        item.CollectionChanged += ItemCollectionChanged;
    }

    private void RemoveHandler(HierarchyElementDecorator<T>? item)
    {
        if (item == default)
        {
            return;
        }

        item.IsExpandChanged -= ExpandedChangedHandler;
        item.CollectionChanged -= ItemCollectionChanged;
    }

    /// <summary>
    /// Removes every visible descendant of a row. The descendants sit directly after the row, so
    /// each is removed at index + 1 and the next one shifts into that slot; this is also why every
    /// Remove event reports index + 1. For example, a row at 3 with two expanded descendants
    /// removes row 4 twice. If the row is not in the list, index is -1 and descendants are removed
    /// by value instead. Events are raised only after all removals are done.
    /// </summary>
    private void ClearChild(HierarchyElementDecorator<T> item)
    {
        var exp = GetExpandedHierarchy(item).ToList();
        var index = _shadowList!.IndexOf(item);

        var arguments = new List<NotifyCollectionChangedEventArgs>();

        foreach (var child in exp)
        {
            var argument = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                new[] { child }, index + 1);

            arguments.Add(argument);

            if (index <= -1)
            {
                _shadowList.Remove(child);
            }
            else
            {
                _shadowList.RemoveAt(index + 1);
            }

            // Rows that are removed are deselected, so hidden rows do not stay selected.
            child.IsSelected = false;

            RemoveHandler(child);
        }

        foreach (var argument in arguments)
        {
            OnCollectionChanged(argument);
        }
    }

    /// <summary>
    /// Inserts the row's visible descendants directly after it, in GetExpandedHierarchy order: a
    /// row at 5 with descendants a and b puts them at 6 and 7. All insertions finish before any Add
    /// event is raised.
    /// </summary>
    private void GenerateChild(HierarchyElementDecorator<T> item)
    {
        var exp = GetExpandedHierarchy(item).ToList();
        var index = _shadowList!.IndexOf(item);

        var i = 0;

        var arguments = new List<NotifyCollectionChangedEventArgs>();
        foreach (var child in exp)
        {
            i++;

            _shadowList.Insert(index + i, child);
            var argument = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { child },
                index + i);

            arguments.Add(argument);

            AddHandler(child);
        }

        foreach (var argument in arguments)
        {
            OnCollectionChanged(argument);
        }
    }

    internal IEnumerable<HierarchyElementDecorator<T>> GetAllElements() => GetAll(_sourceRoot);

    internal IEnumerable<T> GetAllItems() => GetAll(_sourceRoot).Select(p => p.Value);

    private int GetIndex(HierarchyElementDecorator<T> item) => _sourceRoot == item ? 0 : _shadowList!.IndexOf(item);

    /// <summary>
    /// Walks the rows that are visible under a node in pre-order, sorting each node's children by
    /// comparing their Values with the current comparer and skipping everything below a collapsed
    /// node. With root children B and A, and A expanded with child A1, it yields A, A1, B. The
    /// result is lazy and is reevaluated on every enumeration.
    /// </summary>
    internal IEnumerable<HierarchyElementDecorator<T>> GetExpandedHierarchy(HierarchyElementDecorator<T> item)
    {
        if (!item.IsExpanded)
        {
            yield break;
        }

        foreach (var child in item.OrderBy(p => p.Value, _orderManager.GetComparer()))
        {
            yield return child;

            if (child.IsExpanded)
            {
                foreach (var wrapper in GetExpandedHierarchy(child))
                {
                    yield return wrapper;
                }
            }
        }
    }

    /// <summary>
    /// Yields every descendant in the same sorted pre-order as GetExpandedHierarchy, but ignores
    /// expansion, so search can reach rows that are collapsed.
    /// </summary>
    internal IEnumerable<HierarchyElementDecorator<T>> GetSearchHierarchy(HierarchyElementDecorator<T> item)
    {
        foreach (var child in item.OrderBy(p => p.Value, _orderManager.GetComparer()))
        {
            yield return child;

            var hierChild = GetSearchHierarchy(child);

            hierChild.Any();

            foreach (var wrapper in hierChild)
            {
                yield return wrapper;
            }
        }
    }

    /// <summary>
    /// Yields a child when it passes Filter or when any of its descendants does, followed by its
    /// filtered descendants, whatever their expansion state. With A having children B, which
    /// matches, and C, which does not, it yields A and B. Callers must check that Filter is set
    /// first.
    /// </summary>
    internal IEnumerable<HierarchyElementDecorator<T>> GetFilteredHierarchy(HierarchyElementDecorator<T> item)
    {
        foreach (var child in item.OrderBy(p => p.Value, _orderManager.GetComparer()))
        {
            var matches = Filter!(child.Value!);
            var filteredDescendants = GetFilteredHierarchy(child);

            var hasMatchingDescendant = filteredDescendants.Any();

            if (matches || hasMatchingDescendant)
            {
                yield return child;
            }

            foreach (var wrapper in filteredDescendants)
            {
                yield return wrapper;
            }
        }
    }

    /// <summary>
    /// Yields the selected rows under a node in depth-first order, at any depth, including rows
    /// under collapsed nodes.
    /// </summary>
    private static IEnumerable<HierarchyElementDecorator<T>> GetSelected(HierarchyElementDecorator<T> item)
    {
        foreach (var child in item)
        {
            if (child.IsSelected)
            {
                yield return child;
            }

            foreach (var wrapper in GetSelected(child))
            {
                if (wrapper.IsSelected)
                {
                    yield return wrapper;
                }
            }
        }
    }

    /// <summary>
    /// Yields every row under a node in pre-order and in stored order, not sorted and whatever the
    /// expansion state.
    /// </summary>
    private static IEnumerable<HierarchyElementDecorator<T>> GetAll(HierarchyElementDecorator<T> wrapper)
    {
        foreach (var child in wrapper)
        {
            yield return child;

            foreach (var descendant in GetAll(child))
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// Adds one row at a flat index, or appends it when the index is negative. The Add event is
    /// raised before the row is hooked and before its own visible descendants are inserted after
    /// it.
    /// </summary>
    private void NotifyInsert(int index, HierarchyElementDecorator<T> newItem)
    {
        if (index < 0)
        {
            _shadowList!.Add(newItem);
        }
        else
        {
            _shadowList!.Insert(index, newItem);
        }

        var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { newItem }, index);
        OnCollectionChanged(arg);

        AddHandler(newItem);

        if (newItem.IsExpanded)
        {
            GenerateChild(newItem);
        }
    }

    /// <summary>
    /// Removes the row's descendants first; they follow the row, so the row's own index stays
    /// valid. Index 0 or -1 removes by value.
    /// </summary>
    private void NotifyRemove(int index, HierarchyElementDecorator<T> oldItem)
    {
        if (oldItem.IsExpanded)
        {
            ClearChild(oldItem);
        }

        var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { oldItem }, index);

        if (index <= 0)
        {
            _shadowList!.Remove(oldItem);
        }
        else
        {
            _shadowList!.RemoveAt(index);
        }

        OnCollectionChanged(arg);

        RemoveHandler(oldItem);
    }

    /// <summary>
    /// Hides the descendants, raises Move, relocates the row, then shows its descendants again
    /// directly after its new position.
    /// </summary>
    private void NotifyMove(HierarchyElementDecorator<T> item, int oldIndex, int newIndex)
    {
        if (item.IsExpanded)
        {
            ClearChild(item);
        }

        var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, new[] { item }, oldIndex,
            newIndex);

        OnCollectionChanged(arg);

        _shadowList!.RemoveAt(oldIndex);
        _shadowList.Insert(newIndex, item);

        if (item.IsExpanded)
        {
            GenerateChild(item);
        }
    }

    /// <summary>
    /// The old row's descendants are removed before it leaves the list, and the new row's
    /// descendants are added after the Replace event, so listeners see the row swap before its
    /// children change.
    /// </summary>
    private void NotifyReplace(HierarchyElementDecorator<T> oldItem, HierarchyElementDecorator<T> newItem, int index)
    {
        if (oldItem.IsExpanded)
        {
            ClearChild(oldItem);
        }

        RemoveHandler(oldItem);

        _shadowList![index] = newItem;

        var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { newItem },
            new[] { oldItem },
            index);

        OnCollectionChanged(arg);

        if (newItem.IsExpanded)
        {
            GenerateChild(newItem);
        }

        AddHandler(newItem);
    }

    internal void NotifyReset()
    {
        var arg = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        OnCollectionChanged(arg);
    }

    /// <summary>
    /// Sender is the node whose own children changed; only the first entry of NewItems or OldItems
    /// is read, so each event is expected to carry one child. Changes under a collapsed node are
    /// ignored because its children are not in the flat list.
    /// </summary>
    private void ItemCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        var item = (HierarchyElementDecorator<T>)sender!;

        if (item.IsExpanded == false)
        {
            return;
        }

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                var newItem = (HierarchyElementDecorator<T>)e.NewItems![0]!;
                // The flat index for a new row is found by rebuilding the whole sorted expanded
                // sequence; a result of -1 makes NotifyInsert append the row.
                var childIndex = GetExpandedHierarchy(_sourceRoot).ToList().IndexOf(newItem);
                NotifyInsert(childIndex, newItem);
                break;
            case NotifyCollectionChangedAction.Remove:
                var oldItem = (HierarchyElementDecorator<T>)e.OldItems![0]!;
                var removedIndex = _shadowList!.IndexOf(oldItem);
                NotifyRemove(removedIndex, oldItem);
                break;
            case NotifyCollectionChangedAction.Move:
                var movedItem = (HierarchyElementDecorator<T>)e.OldItems![0]!;
                var oldIndex = _shadowList!.IndexOf(movedItem);
                var newIndex = GetExpandedHierarchy(_sourceRoot).ToList().IndexOf(movedItem);
                NotifyMove(movedItem, oldIndex, newIndex);
                break;
            case NotifyCollectionChangedAction.Replace:
                var oldItemR = (HierarchyElementDecorator<T>)e.OldItems![0]!;
                var newItemR = (HierarchyElementDecorator<T>)e.NewItems![0]!;
                var indexR = _shadowList!.IndexOf(oldItemR);
                NotifyReplace(oldItemR, newItemR, indexR);
                break;
            case NotifyCollectionChangedAction.Reset:
                // The check reads the flat list before the node is collapsed; once collapsed, its
                // descendants are gone and the check would find nothing.
                if (CheckIfItemContainsSelectedChildrens(item))
                {
                    item.IsSelected = true;
                }

                item.IsExpanded = false;
                RefreshShadowList();
                NotifyReset();
                break;
            default:
                break;
        }
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    private void OnCollectionChanged(NotifyCollectionChangedEventArgs arg) =>
        CollectionChanged?.Invoke(this, arg);

    /// <summary>
    /// Enumerates the flat list directly, so changing the tree during enumeration changes the list
    /// being enumerated.
    /// </summary>
    public IEnumerator<HierarchyElementDecorator<T>> GetEnumerator() => _shadowList!.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _shadowList!.GetEnumerator();

    public int Count => _shadowList!.Count;

    public bool IsReadOnly { get; } = false;

    public HierarchyElementDecorator<T> this[int index]
    {
        // Index must name an existing flat row; out-of-range values throw
        // ArgumentOutOfRangeException.
        get => _shadowList!.ElementAt(index);
        // Maps the flat index to the row's position within its parent node.
        set
        {
            var sib = _shadowList!.ElementAt(index);
            sib.Parent![sib.Parent.IndexOf(sib)] = value;
        }
    }

    public int IndexOf(HierarchyElementDecorator<T> item) => _shadowList!.IndexOf(item);

    /// <summary>
    /// Inserts into the parent of the row now at index, just before that sibling; index must name
    /// an existing row. The row's final flat position comes from ItemCollectionChanged, which uses
    /// the sorted order, not from index.
    /// </summary>
    public void Insert(int index, HierarchyElementDecorator<T> wrapper)
    {
        var sib = this[index];

        var parent = sib.Parent!;
        var sibIndex = parent.IndexOf(sib);
        parent.InsertInternal(sibIndex, wrapper);
    }

    public void RemoveAt(int index)
    {
        var rem = this[index];

        // Only the parent node is changed; the flat list, including the row's visible descendants,
        // is updated through that node's Remove event.
        rem.Parent!.Remove(rem);
    }

    /// <summary>
    /// New rows go to the hidden root, so they become top-level items.
    /// </summary>
    public void Add(HierarchyElementDecorator<T> wrapper) => _sourceRoot.AddInternal(wrapper);

    public void Clear()
    {
        // The root is cleared first so its change event runs before the flat list is emptied.
        _sourceRoot.Clear();
        _shadowList!.Clear();
    }

    public bool Contains(HierarchyElementDecorator<T> item) => _shadowList!.Contains(item);

    public void CopyTo(HierarchyElementDecorator<T>[] array, int arrayIndex)
    {
        var arr = _shadowList!.ToArray();
        Array.Copy(arr, 0, array, arrayIndex, arr.Length);
    }

    public bool Remove(HierarchyElementDecorator<T> item)
    {
        // Returns the parent node's result; the row must have a parent, and the hidden root itself
        // has none.
        return item.Parent!.Remove(item);
    }

    #region IList

    public bool IsFixedSize { get; } = false;

    public bool IsSynchronized => false;

    object? IList.this[int index]
    {
        get => this[index];
        set => this[index] = (HierarchyElementDecorator<T>)value!;
    }

    public int Add(object? value)
    {
        Add((HierarchyElementDecorator<T>)value!);
        // Returns Count - 1 read after the add, the last flat index, whatever position the sorted
        // insert actually used.
        return Count - 1;
    }

    public bool Contains(object? value) => Contains((HierarchyElementDecorator<T>)value!);

    public int IndexOf(object? value) => IndexOf((HierarchyElementDecorator<T>)value!);

    public void Insert(int index, object? value) => Insert(index, (HierarchyElementDecorator<T>)value!);

    public void Remove(object? value) => Remove((HierarchyElementDecorator<T>)value!);

    public void CopyTo(Array array, int index)
    {
        var arr = _shadowList!.ToArray();
        Array.Copy(arr, 0, array, index, arr.Length);
    }
    #endregion IList

    public event PropertyChangedEventHandler? PropertyChanged;
    private void OnPropertyChanged(string propertyName) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Applies tracked changes in order; the HashSet makes a repeated select or deselect of the
    /// same row a no-op.
    /// </summary>
    private void SyncronizeSelection(IList<SelectionChange<T>> changes)
    {
        foreach (var change in changes)
        {
            if (change.State == SelectionState.Selected)
            {
                _selectedWrappers.Add(change.Value);
            }
            else
            {
                _selectedWrappers.Remove(change.Value);
            }
        }
    }

    /// <summary>
    /// Reads the tracker's own Changes list instead of the event argument. The set is synchronized
    /// before SelectedChanged and the property events are raised, so handlers see the updated
    /// selection.
    /// </summary>
    private void _selectionChangeTracker_SelectionChangeEnded(object sender, IList<SelectionChange<T>> e)
    {
        SyncronizeSelection(_selectionChangeTracker.Changes);
        OnSelectedChanged(SelectedWrappers);
        OnPropertyChanged(nameof(SelectedItem));
        OnPropertyChanged(nameof(SelectedWrapper));
        OnPropertyChanged(nameof(SelectedCount));
    }

    /// <summary>
    /// Specifies selected mode for collection.
    /// </summary>
    public SelectorMode SelectionMode { get; set; }

    /// <summary>
    /// Does this item contain recursivly a selected children
    /// </summary>
    private bool CheckIfItemContainsSelectedChildrens(HierarchyElementDecorator<T> item) =>
        _shadowList is not null && _shadowList
            .Skip(_shadowList.IndexOf(item) + 1)
            .TakeWhile(x => x.Depth > item.Depth)
            .Any(x => x.IsSelected);

    private void RefreshShadowList()
    {
        if (_shadowList is not null)
        {
            // Old rows are unhooked before the list is replaced, so rows that are no longer shown
            // stop driving updates.
            foreach (var child in _shadowList)
            {
                RemoveHandler(child);
            }
        }

        // When a filter is set, the filtered tree is shown regardless of expansion. AsOrdered
        // keeps the sequential order here.
        _shadowList = Filter != null ?
            GetFilteredHierarchy(_sourceRoot).AsParallel().AsOrdered().ToList() : GetExpandedHierarchy(_sourceRoot).ToList();

        foreach (var child in _shadowList)
        {
            AddHandler(child);
        }
    }

    /// <summary>
    /// Any find position is discarded, because the row order and filter it was based on may have
    /// changed.
    /// </summary>
    public void Refresh()
    {
        RefreshShadowList();
        NotifyReset();

        FindBreak();
    }

    #region Selecting interface impl

    public void BeginSelect(SelectionChangeSource source) => _selectionChangeTracker.Begin(source);

    public void EndSelect() => _selectionChangeTracker.End();

    /// <summary>
    /// Handler of change selection of one item.
    /// </summary>
    private void ItemsSelectedChangedHandler(object sender, bool isSelected)
    {
        // Inside an open batch, the change is only recorded; the deselections made below re-enter
        // this handler and take this path.
        if (_selectionChangeTracker.IsTracking == true)
        {
            _selectionChangeTracker.SelectionChanged(SelectionChangeSource.ItemHandler,
                wrapper: (HierarchyElementDecorator<T>)sender, selected: isSelected);
            return;
        }

        switch (SelectionMode)
        {
            case SelectorMode.Single:
                {
                    _selectionChangeTracker.Begin(SelectionChangeSource.ItemHandler);
                    _selectionChangeTracker.SelectionChanged(SelectionChangeSource.ItemHandler,
                        wrapper: (HierarchyElementDecorator<T>)sender, selected: isSelected);

                    // Selecting a row deselects the previous single selection, which re-enters
                    // this handler through the tracking path above.
                    if (isSelected && _selectedWrapper is not null)
                    {
                        _selectedWrapper.IsSelected = false;
                        _selectedWrapper = null;
                    }

                    if (!isSelected && _selectedWrapper != null && _selectedWrapper == sender)
                    {
                        _selectedWrapper.IsSelected = false;
                        _selectedWrapper = null;
                    }

                    if (isSelected)
                    {
                        _selectedWrapper = (HierarchyElementDecorator<T>)sender;
                    }

                    _selectionChangeTracker.End();
                    break;
                }
            case SelectorMode.Extended:
                {
                    // A plain click in Extended mode works like Single selection: every row
                    // selected in the last batch is deselected, iterating over a copy of the set.
                    if (!(IsControlOrShiftPressed() && SelectionMode == SelectorMode.Extended))
                    {
                        _selectionChangeTracker.Begin(SelectionChangeSource.ItemHandler);
                        _selectionChangeTracker.SelectionChanged(SelectionChangeSource.ItemHandler,
                            wrapper: (HierarchyElementDecorator<T>)sender, selected: isSelected);
                        if (isSelected && _selectedWrappers.Count > 0)
                        {
                            foreach (var selectedWrapper in _selectedWrappers.ToArray())
                            {
                                selectedWrapper.IsSelected = false;
                            }
                        }

                        if (isSelected)
                        {
                            _selectedWrapper = (HierarchyElementDecorator<T>)sender;
                        }

                        _selectionChangeTracker.End();
                        break;
                    }

                    // With Ctrl or Shift held, only the clicked row changes, and the current row
                    // follows it.
                    if (IsControlOrShiftPressed() && SelectionMode == SelectorMode.Extended)
                    {
                        _selectionChangeTracker.Begin(SelectionChangeSource.ItemHandler);
                        var item = (HierarchyElementDecorator<T>)sender;
                        _selectionChangeTracker.SelectionChanged(SelectionChangeSource.ItemHandler,
                            wrapper: item, selected: isSelected);
                        if (isSelected)
                        {
                            _selectedWrapper = item;
                        }
                        else if (_selectedWrapper == item)
                        {
                            _selectedWrapper = null;
                        }
                        _selectionChangeTracker.End();
                        break;
                    }

                    break;
                }
            // Multiple mode toggles just the sender; the current row is the last one selected, or
            // null when that row is deselected.
            case SelectorMode.Multiple:
                {
                    _selectionChangeTracker.Begin(SelectionChangeSource.ItemHandler);
                    var item = (HierarchyElementDecorator<T>)sender;
                    _selectionChangeTracker.SelectionChanged(SelectionChangeSource.ItemHandler,
                        wrapper: item, selected: isSelected);
                    if (isSelected)
                    {
                        _selectedWrapper = item;
                    }
                    else if (_selectedWrapper == item)
                    {
                        _selectedWrapper = null;
                    }
                    _selectionChangeTracker.End();
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Reads the WPF keyboard state at the moment of the change, so a programmatic selection made
    /// while a modifier is held also takes the modifier path.
    /// </summary>
    private bool IsControlOrShiftPressed() =>
        (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
        (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

    public event SelectedChangeHandler? SelectedChanged;

    private void OnSelectedChanged(IEnumerable<ISelectableDecorator<T>> selectedList) =>
        SelectedChanged?.Invoke(this, selectedList);

    public void SelectAll()
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.SelectAll);
        SelectBranch(_sourceRoot);
        _selectionChangeTracker.End();
    }

    public void DeselectAll()
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.DeselectAll);
        // With nothing selected, the tree walk is skipped, but the batch is still opened and
        // ended.
        if (SelectedCount > 0)
        {
            DeselectBranch(_sourceRoot);
        }

        _selectionChangeTracker.End();
    }

    public IEnumerable<ISelectableDecorator<T>> AllWrappers => GetAll(_sourceRoot);

    /// <summary>
    /// Single mode rejects more than one item before anything changes. Items are matched by
    /// reference equality against each row's Value, with only the first matching row changed; items
    /// with no match are ignored.
    /// </summary>
    private void ChangeSelection(object[] items, bool value)
    {
        if (SelectionMode == SelectorMode.Single && items.Length > 1)
        {
            throw new ArgumentOutOfRangeException(nameof(items), "Cant multiply select for single selection collection");
        }

        var wrapperList = GetAllElements().ToList();
        foreach (var item in items)
        {
            var wrapper = wrapperList.FirstOrDefault(p => (object?)p.Value == item);
            if (wrapper != default)
            {
                wrapper.IsSelected = value;
            }
        }
    }

    public void Select(params object[] items)
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.Select);
        ChangeSelection(items, value: true);
        _selectionChangeTracker.End();
    }

    public void Deselect(params object[] items)
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.Deselect);
        ChangeSelection(items, value: false);
        _selectionChangeTracker.End();
    }

    /// <summary>
    /// SelectedCount is raised here as well as when the batch ends.
    /// </summary>
    public void SelectBranch(ISelectable item)
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.SelectBranch);
        HierarchyElementDecorator<T>.SelectAll(item);
        OnPropertyChanged(nameof(SelectedCount));
        _selectionChangeTracker.End();
    }

    public void DeselectBranch(ISelectable item)
    {
        _selectionChangeTracker.Begin(SelectionChangeSource.DeselectBranch);
        HierarchyElementDecorator<T>.DeselectAll(item);
        OnPropertyChanged(nameof(SelectedCount));
        _selectionChangeTracker.End();
    }

    /// <summary>
    /// Counted by the root over the whole tree, so it includes rows that are not in the flat list.
    /// </summary>
    public int SelectedCount => _sourceRoot.SelectedCountWithIn;

    public IReadOnlyCollection<ISelectableDecorator<T>> SelectedWrappers => _selectedWrappers;

    public ISelectableDecorator<T>? SelectedWrapper
    {
        get => _selectedWrapper;
        // PropertyChanged is raised even when the value is unchanged; the setter does not touch
        // any row's IsSelected.
        set
        {
            if (!Equals(_selectedWrapper, value))
            {
                _selectedWrapper = value;
            }
            OnPropertyChanged(nameof(SelectedWrapper));
        }
    }

    /// <summary>
    /// Returns a snapshot list, so later selection changes do not alter it.
    /// </summary>
    public IEnumerable<T?> SelectedItems => SelectedWrappers.Select(p => p.Value).ToList();

    public T? SelectedItem => SelectedWrapper != null ? SelectedWrapper.Value : default;

    #endregion Selecting interface impl

    #region IExpandableManager
    /// <summary>
    /// Handles expand/unexpand operation for each item.
    /// </summary>
    private void ExpandedChangedHandler(object? sender, bool isExpanded)
    {
        var item = (HierarchyElementDecorator<T>)sender!;

        // While a filter is active, expanding or collapsing does not change the flat list, because
        // the filtered view ignores expansion.
        if (Filter != null)
        {
            return;
        }

        if (isExpanded)
        {
            GenerateChild(item);
        }
        else
        {
            // If a hidden descendant is selected, the selection moves up to the collapsing row;
            // this is checked before ClearChild removes the descendant rows.
            if (CheckIfItemContainsSelectedChildrens(item))
            {
                item.IsSelected = true;
            }

            ClearChild(item);
        }
    }

    public void ExpandAll() => _expandManager.ExpandAll(_sourceRoot);

    public void CollapseAll() => _expandManager.CollapseAll(_sourceRoot);

    public void ExpandBranch(IExpandable item) => _expandManager.ExpandBranch(item);

    public void CollapseBranch(IExpandable item) => _expandManager.CollapseBranch(item);

    /// <summary>
    /// Expands every collapsed, expandable ancestor, from the nearest parent up to the root, so the
    /// item becomes visible; the item itself is not expanded.
    /// </summary>
    public void ExpandItem(IExpandable item)
    {
        for (var ancestor = item.Parent; ancestor != null; ancestor = ancestor.Parent)
        {
            if (ancestor is IExpandable parent && !parent.IsExpanded && parent.CanExpanded)
            {
                parent.IsExpanded = true;
            }
        }
    }

    #endregion

    #region ISearchManager

    /// <summary> Begins the search process again, from the original position in the first given data.(Search resets) </summary>
    public void FindBreak()
    {
        _findEnumerator = null;
    }

    /// <summary>
    /// Searches the filtered rows when a filter is set, otherwise every row whatever its expansion;
    /// the Where is lazy and runs the predicate on each Value.
    /// </summary>
    private IEnumerable<object> Find(Predicate<object?> where, FindDirection direction)
    {
        var data = Filter != null ? GetFilteredHierarchy(_sourceRoot): GetSearchHierarchy(_sourceRoot);

        return data.Where(p => where(p.Value));
    }

    public object? FindNext(Predicate<object?> where, FindDirection direction)
    {
        var results = Find(where, direction);
        // The enumerator is created only on the first call, so later calls keep stepping through
        // that first result set and a new predicate takes effect only after FindBreak or Refresh.
        _findEnumerator ??= new SearchEnumerator(results);

        if (_findEnumerator.Move(direction))
        {
            return _findEnumerator.Current;
        }

        // When no hit remains, the search resets, so the next call starts again from the
        // beginning.
        FindBreak();
        return default;
    }

    /// <summary>
    /// Yields ancestors from the nearest parent outward and stops before the hidden root, so a
    /// top-level item yields nothing.
    /// </summary>
    public IEnumerable<IHierarchyElement> GetParentList(IHierarchyElement searchElement)
    {
        var currentWrapper = searchElement.Parent;
        while (currentWrapper != null && currentWrapper != _sourceRoot)
        {
            yield return currentWrapper;
            currentWrapper = currentWrapper.Parent;
        }
    }


    #endregion

    #region IOrderedView

    /// <summary> A collection that represents sorting by criteria. </summary>
    public SortDescriptionCollection SortDescriptions => _sortDefinitions;

    /// <summary> Filter delegate for items. </summary>
    public Predicate<object>? Filter
    {
        get => _filter;
        set => _filter = value;
    }

    #endregion IOrderedView
}
