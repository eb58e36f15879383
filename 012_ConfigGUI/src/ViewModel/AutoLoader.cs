/*
 * Loads missing content for list items in batches, using a one-shot 200 ms timer as a debounce.
 * Items are queued in RequiredItems by ID through the two commands or FirstLoading. Each accepted
 * queue change stops and restarts the timer, so a fetch begins only after 200 ms with no further
 * requests. When the timer fires, the queued items that still lack content go to a single
 * GetNewData call. Each returned record is applied to the item with the same ID, and that item is
 * then dequeued. One shared cancellation source is cancelled and replaced on every add, on every
 * Suspend change and at the start of each fetch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Data;
using System.Windows.Input;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK.Http;

using RendaTra;

using Timer = System.Timers.Timer;

namespace ConfigGUI.ViewModel
{
    public abstract class AutoLoader<TItem, TData> : IDisposable
    {
        /// <summary>
        /// Items waiting for content, keyed by GetID. When an item's ID is already queued, a second
        /// item with that ID is not added and the first one stays.
        /// </summary>
        [NotNull]
        private ConcurrentDictionary<string, TItem> RequiredItems { get; } = new ConcurrentDictionary<string, TItem>();
        private readonly Timer _timer;
        /// <summary>
        /// Upper bound on how many leading view entries FirstLoading queues.
        /// </summary>
        private const int StartCount = 100;
        /// <summary>
        /// Backing field for Suspend. The setter writes it only after the timer has been stopped or
        /// started.
        /// </summary>
        private bool _suspend;

        /// <summary>
        /// The first source cancels itself after 3000 ms. ResetToken replaces it with a source that
        /// has no timeout.
        /// </summary>
        [CanBeNull]
        private CancellationTokenSource _tokenSource = new(3000);
        /// <summary>
        /// Guards the timer's Stop/Start and the queue additions made between them.
        /// </summary>
        private readonly object _lock = new();

        protected AutoLoader([NotNull] CollectionView collectionView)
        {
            CollectionView = collectionView;
            AddLoadingQueueCommand = new RelayCommand<TItem>(AddLoadingQueue);
            RemoveLoadingQueueCommand = new RelayCommand<TItem>(RemoveLoadingQueue);

            // AutoReset false makes the timer fire once per Start. It is not started here, so
            // nothing loads until an item is queued or Suspend is set to false.
            _timer = new Timer { Interval = 200 };
            _timer.Elapsed += SilenceRaised;
            _timer.AutoReset = false;
        }

        /// <summary>
        /// True when the item already has its content. Such items are neither queued nor requested.
        /// </summary>
        protected abstract bool HasContent(TItem item);

        protected abstract string GetID(TItem item);

        public bool Suspend
        {
            get => _suspend;
            set
            {
                // Cancels the token given to any fetch in progress. Resuming starts the timer, so
                // items queued while suspended load 200 ms later.
                ResetToken();
                lock (_lock)
                {
                    if (value)
                        _timer.Stop();
                    else
                        _timer.Start();
                }
                _suspend = value;
            }
        }

        protected abstract void ApplyContent(TItem item, TData data);

        public ICommand AddLoadingQueueCommand { get; }

        public ICommand RemoveLoadingQueueCommand { get; }

        [NotNull]
        private CollectionView CollectionView { get; }

        protected abstract string GetID(TData data);

        protected abstract Task<IReadOnlyList<TData>> GetNewData(IReadOnlyList<string> ids, CancellationToken cancellationToken);

        /// <summary>
        /// Вызывается для первой константной загрузки
        /// </summary>
        public void FirstLoading()
        {
            // A view with 250 entries queues indices 0 to 99, and a view with 30 entries queues
            // all 30. Entries that are not TItem are skipped.
            int maximum = Math.Min(CollectionView.Count, StartCount);
            for (int i = 0; i < maximum; i++)
            {
                if (CollectionView.GetItemAt(i) is TItem item)
                {
                    // Each call restarts the timer, so all of these items go into one fetch 200 ms
                    // after the last one is queued.
                    AddLoadingQueue(item);
                }
            }

        }

        private void AddLoadingQueue(TItem item)
        {
            // Cancels before the content check, so even an item that is already loaded stops a
            // fetch in progress.
            ResetToken();
            if(HasContent(item))
                return;

            // The item is added inside the lock right after the timer stops, so the addition and
            // the restart form one locked step.
            Restart(item, afterStopAction: AfterStop);
        }

        private void RemoveLoadingQueue(TItem item)
        {
            // While suspended, removal requests are ignored and the item stays queued.
            if (Suspend)
                return;

            // The item is removed before the lock is taken. The timer is still restarted, which
            // delays the next fetch.
            Restart(item, beforeStopAction: BeforeStop);
        }

        private void Restart(TItem item, [CanBeNull] Action<TItem> afterStopAction = null, [CanBeNull] Action<TItem> beforeStopAction = null)
        {
            beforeStopAction?.Invoke(item);

            lock (_lock)
            {
                // The timer is stopped even while suspended. Only the restart depends on Suspend.
                _timer.Stop();

                afterStopAction?.Invoke(item);

                // Если запущен режим остановки вообще не запускаем таймер
                if (!Suspend)
                    _timer.Start();
            }
        }

        private void AfterStop(TItem item) => TryAdd(item);

        private void BeforeStop(TItem item) => TryRemove(item);

        private void TryAdd(TItem item) => TryModifyBy(item, key => RequiredItems.TryAdd(key, item));

        private void TryRemove(TItem item) => TryModifyBy(item, key => RequiredItems.TryRemove(key, out var result));

        /// <summary>
        /// The bool returned by the dictionary operation is not used, so a duplicate add or a
        /// missing key passes silently.
        /// </summary>
        private void TryModifyBy(TItem item, Func<string, bool> operate)
        {
            string id = GetID(item);
            bool result = operate(id);
        }

        /// <summary>
        /// Runs on the timer's Elapsed event after 200 ms without queue changes. Because it is
        /// async void, every exception is caught inside.
        /// </summary>
        private async void SilenceRaised(object sender, ElapsedEventArgs e)
        {
            if (Suspend)
                return;

            ResetToken();

            // IDs and items are read from the queue in two separate passes that use the same
            // HasContent filter.
            List<string> ids = RequiredItems.Where(x => !HasContent(x.Value))
                                            .Select(x => x.Key)
                                            .ToList();

            List<TItem> wantedItems = RequiredItems.Where(x => !HasContent(x.Value))
                                         .Select(x => x.Value)
                                         .ToList();

            // When nothing is missing, no request is made and the timer stays stopped until the
            // next queue change.
            if (wantedItems.Count == 0)
                return;

            try
            {
                IReadOnlyList<TData> array = await GetNewData(ids, _tokenSource?.Token ?? CancellationToken.None).ConfigureAwait(true);
                foreach (TData data in array)
                {
                    // Stops applying results once the current source reports cancellation.
                    if(_tokenSource?.Token.IsCancellationRequested == true)
                        break;

                    // A record whose GetID is "7" goes to the queued item whose GetID is also "7".
                    // Records with no such item are skipped.
                    TItem item = wantedItems.FirstOrDefault(x => GetID(x) == GetID(data));
                    if(item is null)
                        continue;

                    ApplyContent(item, data);
                    // Dequeued after its content is applied. Items the fetch did not return stay
                    // queued and are requested again on a later timer run.
                    TryRemove(item);
                }
            }
            catch (HttpTimeoutException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancels the current source and installs a fresh one. Every later fetch takes its token
        /// from the new source.
        /// </summary>
        private void ResetToken()
        {
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
        }

        public void Dispose()
        {
            // The token source is disposed before the timer, and the Elapsed handler is detached
            // first so no further fetch is started.
            _tokenSource?.Dispose();
            if (_timer is not null)
            {
                _timer.Elapsed -= SilenceRaised;
                _timer.Dispose();
            }
        }
    }
}
