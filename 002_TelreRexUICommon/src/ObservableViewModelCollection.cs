/*
 * Keeps a collection of items in step with a source sequence. Each item is created from a source
 * element through a factory, and removed or cleared items go to an optional delete callback. When
 * the source implements INotifyCollectionChanged, its add, remove, move, replace and reset events
 * are replayed on the items at the same indices, directly or through an optional dispatcher
 * service. SwapItems and MoveSourceItem change the source instead, and the items follow through
 * those events. ObservableViewModelCollection restricts items to view models, and Dispose removes
 * the source subscription.
 */
using Catel.Collections;
using Catel.MVVM;
using Catel.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;

namespace TelreRex.UICommon
{
    public class ObservableViewModelCollection<TViewModel, TModel> : SynchronizedObservableCollection<TViewModel, TModel>
        where TViewModel : IViewModel
    {
        public ObservableViewModelCollection(IEnumerable<TModel> source, Func<TModel, TViewModel> viewModelFactory,
            Action<TViewModel> deleteViewModel)
            : base(source, viewModelFactory, deleteViewModel)
        { }
        public ObservableViewModelCollection(IEnumerable<TModel> source,
            Func<IEnumerable<TModel>, IEnumerable<TViewModel>> viewModelFactory,
            Action<IEnumerable<TViewModel>> deleteViewModels)
            : base(source, viewModelFactory, deleteViewModels)
        { }
    }

    /// <summary>
    /// Mirrors a source whose element type derives from T, using each source element itself as the
    /// item, with no delete callback.
    /// </summary>
    public class SynchronizedByCastObservableCollection<T, TSource> : SynchronizedObservableCollection<T, TSource>
        where TSource : T
    {
        public SynchronizedByCastObservableCollection(IEnumerable<TSource> source) : base(source, Create, null) { }
        static T Create(TSource source) => source;
    }

    /// <summary>
    /// Every constructor sets _source, _factory and _deleteAction. Only the first sets
    /// _dispatcherService, so collections built by the other two apply source changes on the thread
    /// that raised them.
    /// </summary>
    public class SynchronizedObservableCollection<T, TSource> : FastObservableCollection<T>
    {
        private readonly IEnumerable<TSource> _source;
        private readonly Catel.Services.IDispatcherService _dispatcherService;
        private readonly System.Func<SynchronizedObservableCollection<T, TSource>, IEnumerable<TSource>, IEnumerable<T>> _factory;
        private readonly Action<IEnumerable<T>> _deleteAction;

        private INotifyCollectionChanged SourceNotifyCollection => _source as INotifyCollectionChanged;

        /// <summary>
        /// Items are created from the source before the body runs. The per-item delete callback is
        /// wrapped so that a batch deletion applies it to each element.
        /// </summary>
        public SynchronizedObservableCollection(IEnumerable<TSource> source,
            Func<TSource, T> factory, Action<T> deleted = null, Catel.Services.IDispatcherService dispatcherService = null)
            : base(source.Select(factory))
        {
            _source = source ?? throw new ArgumentNullException("source");
            _dispatcherService = dispatcherService;
            _factory = (self, items) => items.Select(factory);
            _deleteAction = deleted == null ? null : items => items.ForEach(deleted);
            if (SourceNotifyCollection != null)
                SourceNotifyCollection.CollectionChanged += OnSourceCollectionChanged;
        }

        /// <summary>
        /// The batch factory runs once on an array snapshot of the source, and again for each later
        /// batch of added, replaced or reset elements.
        /// </summary>
        public SynchronizedObservableCollection(IEnumerable<TSource> source,
            Func<IEnumerable<TSource>, IEnumerable<T>> factory, Action<IEnumerable<T>> deleted)
            : base(factory(source.ToArray()))
        {
            _source = source ?? throw new ArgumentNullException("source");
            _factory = (self, items) => factory(items);
            _deleteAction = deleted;
            if (SourceNotifyCollection != null)
                SourceNotifyCollection.CollectionChanged += OnSourceCollectionChanged;
        }

        /// <summary>
        /// The factory also receives this collection, so the initial items are created in the body,
        /// after all fields are set, and added in one suspended batch.
        /// </summary>
        public SynchronizedObservableCollection(IEnumerable<TSource> source,
            Func<SynchronizedObservableCollection<T, TSource>, IEnumerable<TSource>, IEnumerable<T>> factory, Action<IEnumerable<T>> deleted)
        {
            _source = source ?? throw new ArgumentNullException("source");
            _factory = factory ?? throw new ArgumentNullException("factory");
            _deleteAction = deleted;
            AddItems(CreateElements(source.ToArray()), SuspensionMode.Adding);
            if (SourceNotifyCollection != null)
                SourceNotifyCollection.CollectionChanged += OnSourceCollectionChanged;
        }

        private IEnumerable<T> CreateElements(IEnumerable<TSource> sourceElements)
        => _factory(this, sourceElements);

        private void DeleteElements(IEnumerable<T> elements) => _deleteAction?.Invoke(elements);

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For Reset, the source is copied to an array before dispatching, so the rebuild uses
            // the contents at the time of the event. Other actions pass their event arguments on
            // unchanged.
            if (_dispatcherService == null)
                OnSourceCollectionChangedDispatched(sender, e);
            else if (e.Action == NotifyCollectionChangedAction.Reset)
                _dispatcherService.BeginInvokeIfRequired(new Action<TSource[]>(ResetCase), ((IEnumerable<TSource>)sender).ToArray());
            else
                _dispatcherService.BeginInvokeIfRequired(new Action<object, NotifyCollectionChangedEventArgs>(OnSourceCollectionChangedDispatched), sender, e);
        }

        private void OnSourceCollectionChangedDispatched(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InsertItems(CreateElements(e.NewItems.Cast<TSource>()), e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        // Removal relies on each item sitting at the same index as its source
                        // element. The delete callback sees the items before they leave the
                        // collection.
                        var deleted = Items.Skip(e.OldStartingIndex).Take(e.OldItems.Count).ToArray();
                        DeleteElements(deleted);
                        RemoveItems(deleted);
                        break;
                    }
                case NotifyCollectionChangedAction.Move:
                    if (e.OldItems.Count == 1)
                        Move(e.OldStartingIndex, e.NewStartingIndex);
                    else
                    {
                        // Several items are removed and reinserted one at a time, and offset grows
                        // only when moving backward. Example: [x0,x1,x2,A,B] with old index 3 and
                        // new index 1: A goes to 1, giving [x0,A,x1,x2,B]. B then goes to 2,
                        // giving [x0,A,B,x1,x2].
                        var items = Items.Skip(e.OldStartingIndex).Take(e.OldItems.Count).ToArray();
                        var offset = 0;
                        using (SuspendChangeNotifications())
                            foreach (var item in items)
                            {
                                Remove(item);
                                Insert(e.NewStartingIndex + offset, item);
                                if (e.OldStartingIndex > e.NewStartingIndex) offset++;
                            }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    {
                        var deleted = Items.Skip(e.OldStartingIndex).Take(e.OldItems.Count).ToArray();
                        DeleteElements(deleted);
                        RemoveItems(deleted);
                        // Once the old items are deleted, the Add case inserts items for the new
                        // source elements at NewStartingIndex.
                        goto case NotifyCollectionChangedAction.Add;
                    }
                case NotifyCollectionChangedAction.Reset:
                    ResetCase(((IEnumerable<TSource>)sender).ToArray());
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private void ResetCase(TSource[] sourceElements)
        {
            // Clear runs the ClearItems override, so the delete callback sees every old item
            // before the rebuild.
            using (SuspendChangeNotifications())
            {
                Clear();
                AddItems(CreateElements(sourceElements));
            }
        }

        /// <summary>
        /// Swaps two source elements with two moves, and the items follow through
        /// CollectionChanged. Example, index1 1 and index2 4: the element at 1 moves to 4 and the
        /// one from 4 slides to 3, then Move(3, 1) brings it to 1. Adjacent or equal indices need
        /// only the first move. A source that is not an ObservableCollection throws
        /// NotImplementedException.
        /// </summary>
        public void SwapItems(int index1, int index2)
        {
            if (_source is ObservableCollection<TSource> observableSource)
            {
                observableSource.Move(index1, index2);
                if (index1 == index2 + 1 || index1 == index2 - 1) return;
                if (index1 > index2)
                    observableSource.Move(index2 + 1, index1);
                else if (index1 < index2)
                    observableSource.Move(index2 - 1, index1);
            }
            else throw new NotImplementedException();
        }
        public void MoveSourceItem(int oldIndex, int newIndex)
        {
            if (_source is ObservableCollection<TSource> observableSource)
                observableSource.Move(oldIndex, newIndex);
            else throw new NotImplementedException();
        }

        protected override void ClearItems()
        {
            DeleteElements(Items);
            base.ClearItems();
        }

        /// <summary>
        /// Stops listening to the source; the items and the delete callback are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (SourceNotifyCollection != null)
                SourceNotifyCollection.CollectionChanged -= OnSourceCollectionChanged;
        }
    }
}
