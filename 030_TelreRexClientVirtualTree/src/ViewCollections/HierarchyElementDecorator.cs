/*
 * Wraps a value of type T as a tree node that is itself an observable list of child nodes. The
 * children are built by calling the supplied function on the value, and they follow that source
 * list whenever it raises collection change events. Expansion, selection and editing defer to the
 * wrapped value when it implements the matching interface; otherwise they use fields on the node.
 * Each node counts its selected direct children and its selected nodes at any depth below it.
 * Selection events bubble up the parent chain, and adding or removing children adjusts the counts
 * of every ancestor that holds the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TelreRex.Client.VirtualTree.ViewCollections
{
    [System.Diagnostics.DebuggerDisplay("HierarchyElementDecorator: [{Value}]")]
    public class HierarchyElementDecorator<T> :
            ObservableCollection<HierarchyElementDecorator<T>>,
            IExpandableDecorator<T>,
            ISelectableDecorator<T>,
            IEditable,
            ICheckable
    {
        /// <summary>
        /// Returns the source children of a value. Each non-default node calls it once to build its
        /// children, and once more to find a list whose changes it follows.
        /// </summary>
        private readonly Func<T, IList<T>> _getChildren;
        private HierarchyElementDecorator<T>? _parent;
        private T? _value;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Counts selected direct children only, while _selectedCountWithIn counts selected nodes
        /// at every depth below this node.
        /// </summary>
        private int _selectedCount;
        private int _selectedCountWithIn;
        /// <summary>
        /// Set once at construction; each child is given its parent's depth plus one.
        /// </summary>
        private readonly int _depth;
        private bool _canEdit;
        private bool _isChecked;
        private bool _canSelected = true;

        public Type? ValueType => typeof(T);
        public HierarchyElementDecorator<T>? Parent => _parent;
        IHierarchyElement? IHierarchyElement.Parent => _parent;
        public T? Value => _value;
        /// <summary>
        /// For a value type the default counts as no value: with T as int, a node holding 0 reports
        /// false.
        /// </summary>
        public bool HasValue => _value is not null && !_value.Equals(default(T));

        /// <summary>
        /// Every public construction chains here, so each node reacts to changes in its own child
        /// list from the start.
        /// </summary>
        private HierarchyElementDecorator()
        {
            _value = default;
            _parent = null;
            _depth = 0;
            CollectionChanged += ThisCollectionChanged;
        }

        public HierarchyElementDecorator(
            T value,
            HierarchyElementDecorator<T> parent,
            int depth,
            Func<T, IList<T>> getChildren
        ) : this()
        {
            _getChildren = getChildren;
            _value = value;
            _parent = parent;
            _depth = depth;

            // A default value, such as null or 0, gets no children and no source subscription,
            // though the children function is still stored.
            if (object.Equals(value, default(T)))
                return;

            InternalReset();
            // The subscription is made only when the returned list raises collection change
            // events; a plain list is read once and never followed.
            if (_getChildren(value) is INotifyCollectionChanged source)
                source.CollectionChanged += OnSourceCollectionChanged;
        }

        public event EventHandler<bool>? IsExpandChanged;

        private void OnIsExpandChanged(bool value) => IsExpandChanged?.Invoke(this, value);

        public virtual bool IsExpanded
        {
            get => (Value as IExpandable)?.IsExpanded ?? _isExpanded;
            set
            {
                if (Value is IExpandable expandable)
                {
                    if (value.Equals(expandable.IsExpanded))
                        return;
                    // Expanding stores the new state before raising IsExpandChanged, while
                    // collapsing raises it first, so handlers of a collapse still see the node
                    // expanded.
                    if (value)
                    {
                        expandable.IsExpanded = value;
                        OnIsExpandChanged(value);
                    }
                    else
                    {
                        OnIsExpandChanged(value);
                        expandable.IsExpanded = value;
                    }

                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
                    return;
                }

                // Without an IExpandable value, the same order of state and event is kept on the
                // local field.
                if (value.Equals(_isExpanded))
                    return;
                if (value)
                {
                    _isExpanded = value;
                    OnIsExpandChanged(value);
                }
                else
                {
                    OnIsExpandChanged(value);
                    _isExpanded = value;
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        /// <summary>
        /// Without an IExpandable value, a node can expand only while it has children.
        /// </summary>
        public bool CanExpanded => (Value as IExpandable)?.CanExpanded ?? Count > 0;

        public bool HasItems => Count > 0;

        public event EventHandler<bool>? IsSelectedChanged;

        private void OnIsSelectedChanged(object? sender, bool value) => IsSelectedChanged?.Invoke(sender, value);

        public bool IsSelected
        {
            get
            {
                // A node that cannot be selected reads as unselected, whatever its field or its
                // value holds.
                if (!CanSelected)
                    return false;
                return Value is ISelectable selectable ? selectable.IsSelected : _isSelected;
            }
            set
            {
                // The check uses the local field rather than the getter, so with an ISelectable
                // value the two can differ and a set may go ahead or be skipped on the field
                // alone.
                if (_isSelected == value)
                    return;
                if (!CanSelected)
                    return;
                _isSelected = value;
                // The request reaches the value only if the value itself allows selection.
                if (Value is ISelectable { CanSelected: true } selectable)
                    selectable.IsSelected = value;
                // If the value refused the change, the getter differs from the request and no
                // event is raised, so no ancestor counter moves, though the local field keeps the
                // new state.
                if (IsSelected != value)
                    return;
                // This node is the sender, which lets the parent's handler tell a direct child
                // from a deeper node.
                OnIsSelectedChanged(this, _isSelected);
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool CanSelected
        {
            get => (Value as ICanSelectable)?.CanSelected ?? _canSelected;
            set => _canSelected = value;
        }

        public bool IsSelectedWithIn => _selectedCountWithIn > 0;

        /// <summary>
        /// This keeps the counts in step with the child list. Adding a selected child that has 3
        /// selected nodes below it raises SelectedCount by 1 and SelectedCountWithIn by 4, here and
        /// in every ancestor, as selecting those nodes one by one would; removing it lowers them
        /// by as much.
        /// </summary>
        private void ThisCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            var change = 0;
            if (e.NewItems != null)
            {
                foreach (HierarchyElementDecorator<T> item in e.NewItems)
                {
                    AddHandler(item);
                    // A child brings the selected nodes below it whether or not it is selected
                    // itself, and takes them away again when removed.
                    change += item._selectedCountWithIn;
                    if (!item.IsSelected)
                        continue;

                    _selectedCount++;
                    change++;
                }
            }

            if (e.OldItems != null)
            {
                foreach (HierarchyElementDecorator<T> item in e.OldItems)
                {
                    RemoveHandler(item);
                    change -= item._selectedCountWithIn;
                    if (!item.IsSelected)
                        continue;

                    _selectedCount--;
                    change--;
                }
            }

            _selectedCountWithIn += change;
            ForwardSelectedCountWithIn(change);
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(SelectedCountWithIn));
            OnPropertyChanged(nameof(IsSelectedWithIn));
        }

        /// <summary>
        /// Adding or removing a child raises no IsSelectedChanged, so the change in selected nodes
        /// below this node is passed to each ancestor that holds it. A node still being built is not
        /// yet held by its parent, which counts it when the node is added.
        /// </summary>
        private void ForwardSelectedCountWithIn(int change)
        {
            var node = this;
            // Example: a node held by its parent, which is held by a root, forwards +2 to both.
            // The walk stops at the first ancestor that does not contain the node below it, or at
            // once when change is zero.
            while (change != 0 && node._parent != null && node._parent.Any(p => ReferenceEquals(p, node)))
            {
                node = node._parent;
                node._selectedCountWithIn += change;
                node.OnPropertyChanged(nameof(SelectedCountWithIn));
                node.OnPropertyChanged(nameof(IsSelectedWithIn));
            }
        }

        private void AddHandler(HierarchyElementDecorator<T> item)
        {
            item.IsSelectedChanged += ChildrenIsSelectedChanged;
        }

        private void RemoveHandler(HierarchyElementDecorator<T> item)
        {
            item.IsSelectedChanged -= ChildrenIsSelectedChanged;
        }

        public int SelectedCount => _selectedCount;

        public int SelectedCountWithIn => _selectedCountWithIn;

        private void ChildrenIsSelectedChanged(object? sender, bool isSelected)
        {
            // Each event means one node below this one was selected or deselected, so the depth
            // count always moves by one. The direct count moves only when the sender is a direct
            // child. The event is then raised again with the same sender, so each ancestor sees it
            // in turn. Example: selecting a grandchild adds 1 to SelectedCountWithIn in both
            // parent and grandparent, but adds 1 to SelectedCount only in the parent.
            var wrapper = (HierarchyElementDecorator<T>)sender!;
            _selectedCountWithIn = isSelected ? _selectedCountWithIn + 1 : _selectedCountWithIn - 1;
            OnPropertyChanged(nameof(SelectedCountWithIn));
            OnPropertyChanged(nameof(IsSelectedWithIn));
            if (Contains(wrapper))
            {
                _selectedCount = isSelected ? _selectedCount + 1 : _selectedCount - 1;
                OnPropertyChanged(nameof(SelectedCount));
            }

            OnIsSelectedChanged(sender, isSelected);
        }

        public int Depth => _depth;

        private static int GetDepth(HierarchyElementDecorator<T> item)
        {
            // Counts the parent links up to the root and subtracts one, so a node whose parent is
            // the root gives 0 and the root itself gives -1.
            int depth = 0;
            HierarchyElementDecorator<T>? wrapper = item;
            while (wrapper!._parent != null)
            {
                depth++;
                wrapper = wrapper._parent;
            }

            return depth - 1;
        }

        /// <summary>
        /// This rebuilds all children from the source. Clear raises a Reset without OldItems, so
        /// ThisCollectionChanged leaves the selection counters as they were; once the Reset has
        /// been handled, the old children are unhooked here, their selected nodes are taken from the
        /// ancestors and the counters start again from zero.
        /// </summary>
        private void InternalReset()
        {
            var oldItems = this.ToList();
            Clear();
            foreach (var item in oldItems)
                RemoveHandler(item);
            ForwardSelectedCountWithIn(-_selectedCountWithIn);
            _selectedCount = 0;
            _selectedCountWithIn = 0;
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(SelectedCountWithIn));
            OnPropertyChanged(nameof(IsSelectedWithIn));

            // The value is never default here, since the constructor returns before this call for
            // a default value and only subscribes otherwise. A null child list leaves the node
            // empty.
            IList<T>? children = _getChildren(_value!);
            if (children == null)
                return;

            foreach (T? val in children)
                Add(new HierarchyElementDecorator<T>(val, this, _depth + 1, _getChildren));
        }

        private void InternalInsert(int newIndex, T newItem)
        {
            HierarchyElementDecorator<T> wrapper = new HierarchyElementDecorator<T>(
                newItem,
                this,
                _depth + 1,
                _getChildren
            );

            // A negative index, which a source gives when it reports no position, appends the
            // child at the end.
            if (newIndex < 0)
            {
                Add(wrapper);
                return;
            }

            Insert(newIndex, wrapper);
        }

        private void InternalRemove(int oldIndex, T removeItem)
        {
            // Without an index, the child is found by reference to the removed source item, so an
            // equal but distinct object does not match.
            if (oldIndex < 0)
            {
                HierarchyElementDecorator<T>? item = this.FirstOrDefault(p => ReferenceEquals(p.Value, removeItem));
                Remove(item!);
            }
            else
            {
                RemoveAt(oldIndex);
            }
        }

        private void InternalReplace(int oldIndex, T newItem, T oldItem)
        {
            HierarchyElementDecorator<T> wrapper = new HierarchyElementDecorator<T>(
                newItem,
                this,
                _depth + 1,
                _getChildren
            );

            // Same lookup by reference as for removal; the replacement then goes through the
            // indexer, which raises a Replace that moves the counters for both old and new child.
            if (oldIndex < 0)
            {
                var item = this.FirstOrDefault(p => ReferenceEquals(p.Value, oldItem));
                var index = IndexOf(item!);
                this[index] = wrapper;
                return;
            }

            this[oldIndex] = wrapper;
        }

        private void InternalMove(int oldIndex, int newIndex)
        {
            Move(oldIndex, newIndex);
        }

        internal void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Each case uses only the first item of NewItems or OldItems. The indices are
            // positions in the source list and are used directly here, which holds while both
            // lists stay in step.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InternalInsert(e.NewStartingIndex, (T)e.NewItems![0]!);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    InternalRemove(e.OldStartingIndex, (T)e.OldItems![0]!);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    InternalReplace(e.OldStartingIndex, (T)e.NewItems![0]!, (T)e.OldItems![0]!);
                    break;
                case NotifyCollectionChangedAction.Move:
                    InternalMove(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    InternalReset();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Any of these changes can alter Count, on which CanExpanded depends when the value is
            // not IExpandable.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(CanExpanded)));
        }

        public override string ToString() => $"TreeItemWrapper: {Value}, IsExpanded={IsExpanded}";

        internal void AddInternal(HierarchyElementDecorator<T> wrapper)
        {
            // The parent is set before the add, so the child's own later forwarding of count
            // changes climbs through this node.
            wrapper._parent = this;
            Add(wrapper);
        }

        internal void InsertInternal(int index, HierarchyElementDecorator<T> wrapper)
        {
            wrapper._parent = this;
            Insert(index, wrapper);
        }

        public static void SelectAll(ISelectable item)
        {
            // Sets the node before its children, depth first. Each set raises its own selection
            // event, so the counters across the tree follow along; a node that cannot be selected
            // is skipped but its children are still visited.
            item.IsSelected = true;

            if (item is HierarchyElementDecorator<T> wrapper)
            {
                foreach (var child in wrapper)
                    SelectAll(child);
            }
        }

        public static void DeselectAll(ISelectable item)
        {
            item.IsSelected = false;

            if (item is HierarchyElementDecorator<T> wrapper)
            {
                foreach (var child in wrapper)
                    DeselectAll(child);
            }
        }

        private void OnPropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        #region IEditable

        public bool CanEdit
        {
            // With an IEditable value, the setter still stores and announces the field, but the
            // getter keeps reading the value.
            get => (Value as IEditable)?.CanEdit ?? _canEdit;
            set
            {
                _canEdit = value;

                OnPropertyChanged(nameof(CanEdit));
            }
        }

        /// <summary>
        /// When the value is not IEditable, this and the other edit calls do nothing.
        /// </summary>
        public void BeginEdit()
        {
            (Value as IEditable)?.BeginEdit();
        }

        public void EndEdit()
        {
            (Value as IEditable)?.EndEdit();
        }

        public void CancelEdit()
        {
            (Value as IEditable)?.CancelEdit();
        }
        #endregion

        #region ICheckable

        /// <summary>
        /// Checking is held only on the node; it is not passed to the value or to any child.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool CanChecked { get; } = true;

        #endregion

        public override bool Equals(object? obj) => obj is HierarchyElementDecorator<T> wrapper && Equals(wrapper);

        public bool Equals(HierarchyElementDecorator<T>? other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Two nodes are equal when they hold equal values by object.Equals, whatever their
            // parents, depth or children.
            return object.Equals(_value, other._value);
        }

        public override int GetHashCode() => base.GetHashCode();

        public static explicit operator T?(HierarchyElementDecorator<T>? wrapper)
        {
            // Casting a null node yields default(T) instead of throwing.
            if (wrapper == null)
                return default;

            return wrapper.Value;
        }

        /// <summary>
        /// The static object.Equals returns true for two nulls and false for a single null before
        /// it calls the override.
        /// </summary>
        public static bool operator ==(HierarchyElementDecorator<T> left, HierarchyElementDecorator<T> right) => Equals(left, right);

        public static bool operator !=(HierarchyElementDecorator<T> left, HierarchyElementDecorator<T> right) => !Equals(left, right);
    }
}
