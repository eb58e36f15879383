/*
 * Presents a hierarchy decorator as a WPF CollectionView. Indexing, enumeration, sort rules, the
 * filter, search and selection are all forwarded to the decorator the view was built over, while
 * the base class keeps track of the current item. Refresh and MoveCurrentTo first ask for the
 * expandable manager through the view's own service lookup and expand an item before finding it.
 * The lookup returns the view for the finder, filter and current-manager interfaces, and the
 * decorator for any other type. FindNext and SetCurrent both end in MoveCurrentTo, so whatever
 * they find becomes the current item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.Windows.Data;
using TelreRex.Client.VirtualTree.ViewCollections.Managers;

namespace TelreRex.Client.VirtualTree.ViewCollections
{
    /// <summary>
    /// Вид не плоского списка
    /// </summary>
    /// <typeparam name="T">Тип элементов коллекции</typeparam>
    public class HierarchyCollectionView<T> : CollectionView, IServiceProvider, IFinderView, IFilterView, ICurrentManager, ISelectorView, ISelectorOptions
    {
        /// <summary>
        /// Single backing store: the base class is built over this same object, and every list,
        /// selection and search member delegates to it.
        /// </summary>
        readonly HierarchyCollectionDecorator<T> _decorator;

        internal HierarchyCollectionView(HierarchyCollectionDecorator<T> collection) : base(collection)
        {
            _decorator = collection;
        }
        /// <summary>
        /// Wraps the raw roots in a new decorator with multiple selection turned on, so views built
        /// this way start in multiple-selection mode.
        /// </summary>
        internal HierarchyCollectionView(IList<T> collection, Func<T, IList<T>> getChildren, IOrderManager<T> order, IExpandManager expand)
            : this(new HierarchyCollectionDecorator<T>(collection, getChildren, order, expand) { SelectionMode = SelectorMode.Multiple })
        {

        }

        /// <summary>
        /// Получает индекс элемента
        /// </summary>
        /// <param name="item">Элемент коллекции (Wrapper для элемента)</param>
        /// <returns>Индекс элемента в коллекции</returns>
        public override int IndexOf(object item)
        {
            // The index comes from the decorator, so it counts only the elements the decorator
            // currently exposes.
            return _decorator.IndexOf(item);
        }

        /// <summary>
        /// Правила сортировки
        /// </summary>
        public override SortDescriptionCollection SortDescriptions
        {
            get { return _decorator.SortDescriptions; }
        }

        /// <summary>
        /// Фильтр коллекции
        /// </summary>
        public override Predicate<object> Filter
        {
            get { return _decorator.Filter; }
            set { _decorator.Filter = value; }
        }

        /// <summary>
        /// Обновляет состояние коллекции отображаемых данных в соответствии с <see cref="SortDescriptions"/>, <see cref="Filter"/>.
        /// </summary>
        public override void Refresh()
        {
            // The current item is captured before the decorator rebuilds. If it is expandable, it
            // is expanded first.
            object current = CurrentItem;
            if (current is IExpandable expandable)
                ServiceHelper.GetService<IExpandableManager>(Provider).ExpandItem(expandable);

            _decorator.Refresh();

            // Reset makes bound controls re-read the whole list, because the refresh may have
            // reordered or filtered any element.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            // Восстановление текущего элемента
            if (current != null && _decorator.Contains(current))
            {
                // The position is looked up again because sorting or filtering may have moved the
                // item, for example from index 5 to index 2.
                int position = _decorator.IndexOf(current);
                SetCurrentInternal(current, position);
                OnCurrentChanged();
            }
            else if (current != null)
            {
                // A previous current item that no longer appears is cleared to position -1. When
                // nothing was current, no event is raised.
                SetCurrentInternal(null, -1);
                OnCurrentChanged();
            }
        }

        /// <summary>
        /// Calls the base SetCurrent explicitly, because this class declares its own public
        /// SetCurrent(object) with a different meaning.
        /// </summary>
        private void SetCurrentInternal(object currentItem, int newPosition)
        {
            base.SetCurrent(currentItem, newPosition);
        }


        /// <summary>
        /// Lets the view pass itself to ServiceHelper, so lookups go through the explicit
        /// GetService below.
        /// </summary>
        private IServiceProvider Provider => this;

        protected override void OnCurrentChanging(CurrentChangingEventArgs args)
        {
            base.OnCurrentChanging(args);
        }

        /// <summary>
        /// Применяет получению указанного элемента в качестве текущего при просмотре.
        /// </summary>
        /// <param name="item">Элемент</param>
        /// <returns>Истина если <paramref name="item"/> находится в коллекции и установлен как текущий.</returns>
        public override bool MoveCurrentTo(object item)
        {
            // Lazy expand of tree

            if (item is IExpandable expandable && item is IExpandableDecorator<object>)
            {
                // The item is expanded before its index is taken. Its position is set directly
                // only when it differs, so an unchanged position raises no event.
                ServiceHelper.GetService<IExpandableManager>(Provider).ExpandItem(expandable);
                int index = IndexOf(expandable);

                if (index != CurrentPosition)
                {
                    SetCurrentInternal(expandable, index);
                    OnCurrentChanged();
                }
            }

            // The base MoveCurrentTo still runs for every item, including those handled above, and
            // its result is returned.
            return base.MoveCurrentTo(item);
        }

        protected override void RefreshOverride()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override IEnumerator GetEnumerator()
        {
            return _decorator.GetEnumerator();
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Any other type, IExpandableManager included, is answered by the decorator.
            if (serviceType == typeof(IFinderView) || serviceType == typeof(IFilterView) || serviceType == typeof(ICurrentManager))
                return this;

            return _decorator;
        }


        public object FindNext(Predicate<object> where, FindDirection direction)
        {
            // A found item is made current. Null means nothing was found, and the current item
            // stays as it is.
            object find = _decorator.FindNext(@where, direction);
            if (find != null)
                MoveCurrentTo(find);
            return find;
        }

        public void FindBreak()
        {
            _decorator.FindBreak();
        }

        public void SetCurrent(object obj)
        {
            if (obj is T)
            {
                // Maps a raw value back to its wrapper by reference comparison, searching all
                // elements in parallel. Values that are not of type T, or are not found, are
                // ignored.
                HierarchyElementDecorator<T> element = _decorator.GetAllElements().AsParallel().FirstOrDefault(p => (object)p.Value == obj);

                if (element != null)
                    MoveCurrentTo(element);
            }
        }

        public event SelectedChangeHandler SelectedChanged
        {
            add => _decorator.SelectedChanged += value;
            remove => _decorator.SelectedChanged -= value;
        }

        public int SelectedCount
        {
            get { return _decorator.SelectedWrappers.Count; }
        }

        public SelectorMode SelectionMode
        {
            get => _decorator.SelectionMode;
            set
            {
                // Equal values return early, so PropertyChanged fires only on an actual change.
                if (_decorator.SelectionMode == value)
                    return;

                _decorator.SelectionMode = value;

                OnPropertyChanged(new PropertyChangedEventArgs("SelectionMode"));
            }
        }

        public void SelectAll()
        {
            _decorator.SelectAll();
        }

        public void DeselectAll()
        {
            _decorator.DeselectAll();
        }

        public void Select(params object[] items)
        {
            _decorator.Select(items);
        }

        public void Deselect(params object[] item)
        {
            _decorator.Deselect(item);
        }

        public void BeginSelect(SelectionChangeSource source)
        {
            _decorator.BeginSelect(source);
        }

        public void EndSelect()
        {
            _decorator.EndSelect();
        }
    }
}
