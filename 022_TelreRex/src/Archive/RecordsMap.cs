using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Messaging;
using System.Collections.Specialized;
using TelreRex.Utils;

namespace TelreRex.Archive;

/// <summary>
/// Per-day cache of archive records keyed by date at midnight. The map is guarded by a
/// reader-writer lock; events are always raised after the lock is released so handlers can call
/// back into the map.
/// </summary>
internal class RecordsMap : IArchiveRecords
{
    public event EventHandler<TimeRange>? RecordsChanged;
    public event NotifyCollectionChangedEventHandler? DaysChanged;

    private readonly SortedList<DateTime, DailyRecords> _map = [];
    private readonly ReaderWriterLockSlim _mapSyncRoot = new();
    private readonly Func<DateTime, int, CancellationToken, Task> _acquireDay;
    private readonly Func<int, CancellationToken, Task> _acquireDays;
    private readonly Func<StorageFilter> _getCurrentFilter;
    private readonly Func<int, bool> _hasCameraPlayPermissions;
    private readonly Func<bool> _hasLogPlayPermissions;
    private bool _daysListReceived;
    private readonly object _daysListTaskSyncRoot = new();
    private TaskCompletionSource<int>? _daysListTask;
    private CancellationTokenRegistration _daysListCancellationRegistration;

    public RecordsMap(Func<DateTime, int, CancellationToken, Task> acquireDay,
                      Func<int, CancellationToken, Task> acquireDays,
                      Func<StorageFilter> getCurrentFilter,
                      Func<int, bool> hasCameraPlayPermissions,
                      Func<bool> hasLogPlayPermissions)
    {
        _acquireDay = acquireDay;
        _acquireDays = acquireDays;
        _getCurrentFilter = getCurrentFilter;
        _hasCameraPlayPermissions = hasCameraPlayPermissions;
        _hasLogPlayPermissions = hasLogPlayPermissions;
    }

    /// <summary>Получить записи архива если они были содержатся уже в кэше памяти.
    /// Если этих записей нет вернет false и попытается запросить и закэшировать их у сервера.</summary>
    /// <param name="channelID">Номер канала 0-15 для х16 систем и 0-31 для х32 систем, -1 - для регистратора.</param>
    /// <param name="range">Временной диапазон фрагментов записи.</param>
    /// <param name="detalization">Уровень детализации интервалов записей. 
    /// Для главного монитора рекомендуется использовать <see cref="RecordsDetalization.Minimal"/>, для
    /// окна просмотра импортированных записей <see cref="RecordsDetalization.Extended"/>, для окна архива
    /// <see cref="RecordsDetalization.Full"/>.</param>
    /// <param name="records">Найденные интервалы архивных записей.</param>
    /// <returns>True - если интервалы записанных архивов получены.</returns>
    public bool TryGetRecordsSnapshot(int channelID, TimeRange range, RecordsDetalization detalization,
                                      out IReadOnlyList<RecordingInterval> records)
    {
        // The permission check comes before the cache check, so a forbidden channel throws even
        // when nothing is cached yet.
        if (!_hasCameraPlayPermissions(channelID))
        {
            throw new ArchivePermissionException();
        }
        if (!_daysListReceived)
        {
            records = DailyRecords.EmptyIntervals;
            return false;
        }
        DailyRecords[] affectedDays;
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            // Upper bound is the midnight after range.End, so the day holding End is included; for
            // example End on 5 March 14:00 selects keys from Start's date up to but not including
            // 6 March.
            affectedDays = GetBetween(_map, range.Start.Date, SafeAddADay(range.End)).ToArray();
        }
        // Days are copied out under the lock and queried after it is released, so per-day lookups
        // never run while the map lock is held.
        records = affectedDays.SelectMany(day => day.TryGetRecordsSnapshot(channelID, range, detalization, out var dayRecords) 
                                            ? dayRecords : DailyRecords.EmptyIntervals).ToArray();
        return true;
    }

    /// <summary>Получить записи архива. Записи берутся из кэша памяти, если в нем нет - запрашивается у сервера.
    /// И далее сервер рассылает события об изменениях записей всем клиентам DOTS.</summary>
    /// <param name="channelID">Номер канала 0-15 для х16 систем и 0-31 для х32 систем, -1 - для регистратора.</param>
    /// <param name="range">Временной диапазон фрагментов записи.</param>
    /// <param name="detalization">Уровень детализации интервалов записей. 
    /// Для главного монитора рекомендуется использовать <see cref="RecordsDetalization.Minimal"/>, для
    /// окна просмотра импортированных записей <see cref="RecordsDetalization.Extended"/>, для окна архива
    /// <see cref="RecordsDetalization.Full"/>.</param>
    /// <param name="cancellationToken">Токен прерывания.</param>
    /// <returns>Найденные интервалы записей.</returns>
    public async Task<IReadOnlyList<RecordingInterval>> GetRecordsAsync(int channelID, TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken)
    {
        if (!_hasCameraPlayPermissions(channelID))
        {
            throw new ArchivePermissionException();
        }
        // The first call with no days list waits for the server's answer, which arrives through
        // UpdateDaysList.
        if (!_daysListReceived)
        {
            await AcquireDaysAsync(channelID, cancellationToken);
        }
        DailyRecords[] affectedDays;
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            affectedDays = GetBetween(_map, range.Start.Date, SafeAddADay(range.End)).ToArray();
        }
        var result = new List<RecordingInterval>();
        foreach (var day in affectedDays)
        {
            var records = await day.GetRecordsAsync(channelID, range, detalization, cancellationToken);
            result.AddRange(records);
        }
        return result;
    }

    /// <summary>Получить список интервалов записей из кэша.
    /// Если кэш не загружен вернет false и запросит дни с записями и их времена.</summary>
    /// <param name="range">Временной диапазон фрагментов записи.</param>
    /// <param name="detalization">Уровень детализации интервалов записей. 
    /// Для главного монитора рекомендуется использовать <see cref="RecordsDetalization.Minimal"/>, для
    /// окна просмотра импортированных записей <see cref="RecordsDetalization.Extended"/>, для окна архива
    /// <see cref="RecordsDetalization.Full"/>.</param>
    /// <param name="records">Найденные интервалы записей или пустой список.</param>
    /// <returns>True если интервалы записей получены из кэша, false если кэш не загружен.</returns>
    public bool TryGetSummarySnapshot(TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records)
    {
        if (!_daysListReceived)
        {
            records = DailyRecords.EmptyIntervals;
            return false;
        }
        DailyRecords[] affectedDays;
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            affectedDays = GetBetween(_map, range.Start.Date, SafeAddADay(range.End)).ToArray();
        }
        records = affectedDays.SelectMany(day => day.TryGetSummarySnapshot(range, detalization, out var dayRecords) 
                                            ? dayRecords : DailyRecords.EmptyIntervals).ToArray();
        return true;
    }

    /// <summary>Получить список интервалов записей.
    /// Запросит дни с записями и их времена если это не кэшировано.</summary>
    /// <param name="range">Временной диапазон фрагментов записи.</param>
    /// <param name="detalization">Уровень детализации интервалов записей. 
    /// Для главного монитора рекомендуется использовать <see cref="RecordsDetalization.Minimal"/>, для
    /// окна просмотра импортированных записей <see cref="RecordsDetalization.Extended"/>, для окна архива
    /// <see cref="RecordsDetalization.Full"/>.</param>
    /// <param name="cancellationToken">Токен прерывания.</param>
    /// <returns>Найденные интервалы записей.</returns>
    public async Task<IReadOnlyList<RecordingInterval>> GetSummaryAsync(TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken)
    {
        if (!_daysListReceived)
        {
            // The summary is not per camera, so -1 is passed as the channel.
            await AcquireDaysAsync(-1, cancellationToken);
        }
        DailyRecords[] affectedDays;
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            affectedDays = GetBetween(_map, range.Start.Date, SafeAddADay(range.End)).ToArray();
        }
        var result = new List<RecordingInterval>();
        foreach (var day in affectedDays)
        {
            var intervals = await day.GetSummaryAsync(range, detalization, cancellationToken);
            result.AddRange(intervals);
        }
        return result;
    }

    /// <summary>Обновить время архива с сервера.</summary>
    public async Task UpdateAsync(CancellationToken cancellationToken)
    {
        if (!_daysListReceived)
        {
            await AcquireDaysAsync(-1, cancellationToken);
        }
        DailyRecords[] days;
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            // MinValue and MaxValue select every cached day.
            days = GetBetween(_map, DateTime.MinValue, DateTime.MaxValue).ToArray();
        }
        foreach (var day in days)
        {
            await day.UpdateAsync(cancellationToken);
        }
    }

    /// <summary>
    /// Callers that arrive while a request is pending share one completion source, which
    /// UpdateDaysList completes. Each caller still sends its own request, because the server
    /// answers each client only for its own request.
    /// </summary>
    private async Task AcquireDaysAsync(int channelID, CancellationToken cancellationToken)
    {
        // Если несколько клиентов 'одновременно' делают запрос не будет рассылки результата одного запроса всем,
        // каждый из них получает только свой. Поэтому нет смысла делать 'одновременный' запрос дважды.
        Task task;
        lock (_daysListTaskSyncRoot)
        {
            if (_daysListTask == null)
            {
                _daysListTask = new TaskCompletionSource<int>();
#pragma warning disable IDE0031
                // If the first caller's token is cancelled, every waiter on the shared task sees
                // cancellation and the next call starts a new shared task.
                _daysListCancellationRegistration = cancellationToken.Register(
                    () =>
                    {
                        lock (_daysListTaskSyncRoot)
                        {
                            if (_daysListTask == null)
                            {
                                return;
                            }
                            _daysListTask.SetCanceled();
                            _daysListTask = null;
                            _daysListCancellationRegistration.Dispose();
                        }
                    });
#pragma warning restore IDE0031
            }
            // A token cancelled already runs the callback inside Register, which drops the new task.
            task = _daysListTask?.Task ?? Task.FromCanceled(cancellationToken);
        }
        await _acquireDays(channelID, cancellationToken).ConfigureAwait(false);
        // The subscription sends nothing when the days held already answer its filter: no answer
        // will come, so there is nothing to wait for.
        if (_daysListReceived)
        {
            return;
        }
        // The awaited request only sends; completion comes when UpdateDaysList sets the result.
        await task.ConfigureAwait(false);
    }

    private static DateTime SafeAddADay(DateTime value)
    {
        // At the last representable day adding one would overflow, so the value itself is returned
        // as the exclusive bound.
        return value.Date < DateTime.MaxValue.Date ? value.Date.AddDays(1) : value;
    }

    /// <summary>
    /// Relies on the sorted key order: it stops at the first key at or past exclusiveMax. Keys
    /// before inclusiveMin are still walked one by one.
    /// </summary>
    private static IEnumerable<TValue> GetBetween<TKey, TValue>(SortedList<TKey, TValue> dic, TKey inclusiveMin, TKey exclusiveMax)
    {
        var comparer = Comparer<TKey>.Default;
        foreach (var pair in dic)
        {
            if (comparer.Compare(pair.Key, inclusiveMin) >= 0)
            {
                if (comparer.Compare(pair.Key, exclusiveMax) < 0)
                {
                    yield return pair.Value;
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>Сервер посылает информацию о числе дней с записями.
    /// Последовательность дней в массив приводится к временному порядку.</summary>
    /// <param name="daysList">Массив дней с записями на диске сервера.</param>
    /// <param name="acquireDaysFilter">На какие данные фильтра сервер отвечал в массиве.</param>
    public void UpdateDaysList(IReadOnlyList<StorageItemRecord> daysList, StorageFilter acquireDaysFilter)
    {
        TaskCompletionSource<int>? task = null;
        lock (_daysListTaskSyncRoot)
        {
            // The pending request is detached and its cancellation registration removed before
            // the map is touched, so a late cancellation cannot cancel a task that is about to
            // complete. Unregister does not wait for a callback already running, which waits for
            // this lock and then finds no pending request.
            if (_daysListTask != null)
            {
                task = _daysListTask;
                _daysListTask = null;
                _daysListCancellationRegistration.Unregister();
            }
        }
        var anythingChanged = false;
        var whatDaysChanged = new List<DateTime>();
        using (var lockContext = Synchronization.UpgradeableReadLock(_mapSyncRoot))
        {
            // Days the server no longer lists are dropped; write lock is only taken when something
            // is actually deleted.
            var deleted = _map.Keys.Except(daysList.Select(item => item.BeginTime.Date)).ToArray();
            if (deleted.Length != 0)
            {
                using var writeLock = lockContext.UpgradeToWriteLock();
                foreach (var date in deleted)
                {
                    _map.Remove(date);
                    anythingChanged = true;
                }
            }
            foreach (var item in daysList)
            {
                // Any non-empty list counts as a change, so DaysChanged fires on every such list
                // even when the dates are the same.
                anythingChanged = true;
                if (_map.TryGetValue(item.BeginTime.Date, out var day))
                {
                    if (day.UpdateDayInfoAndFilter(item, acquireDaysFilter))
                    {
                        whatDaysChanged.Add(item.BeginTime.Date);
                    }
                }
                else
                {
                    day = new DailyRecords(item, acquireDaysFilter, _getCurrentFilter, _acquireDay, AcquireDaysAsync, 
                                           _hasCameraPlayPermissions, _hasLogPlayPermissions);
                    using var writeLock = lockContext.UpgradeToWriteLock();
                    _map.Add(day.Date, day);
                }
            }
        }
        // Set before the waiting task is completed, so awaiting callers see the flag and the new
        // map.
        _daysListReceived = true;
        task?.TrySetResult(0);
        if (anythingChanged)
        {
            DaysChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                                           GetKnownDates()));
        }
        foreach (var x in whatDaysChanged)
        {
            // Each changed day is reported as midnight to 23:59:59 of that day.
            RecordsChanged?.Invoke(this, new TimeRange(x, x.AddDays(1).Subtract(TimeSpan.FromSeconds(1))));
        }
    }

    private DateTime[] GetKnownDates()
    {
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            return _map.Keys.ToArray();
        }
    }

    /// <summary>Удалить записи после прихода запроса от любого клиента DOTS.</summary>
    public void RemoveArchiveRecordsInfoByStorageItem(StorageItemRecord item)
    {
        // Masks are trimmed to the current filter first; if nothing remains, the update is ignored
        // and no event fires.
        item = item.ExcludeUnspecified(_getCurrentFilter());
        if (item.RecordMask.All(i => !i))
        {
            return;
        }
        var anythingChanged = false;
        var dayRemoved = false;
        var begin = item.BeginTime.Date;
        using (var lockContext = Synchronization.UpgradeableReadLock(_mapSyncRoot))
        {
            if (_map.TryGetValue(begin, out var day))
            {
                anythingChanged = day.RemoveArchiveRecordsInfoByStorageItem(item);
                if (day.IsEmpty)
                {
                    using var writeLock = lockContext.UpgradeToWriteLock();
                    // A day left empty after removal is dropped from the map and reported through
                    // DaysChanged.Remove.
                    anythingChanged |= dayRemoved = _map.Remove(begin);
                }
            }
        }
        if (anythingChanged)
        {
            RecordsChanged?.Invoke(this, new TimeRange(item.BeginTime, item.EndTime));
        }
        if (dayRemoved)
        {
            DaysChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, 
                                                                           new[] {begin}));
        }
    }

    /// <summary>Добавить или обновить записи после прихода запроса от любого клиента DOTS.</summary>
    public void AddArchiveRecordsInfoByStorageItem(StorageItemRecord item)
    {
        var currentFilter = _getCurrentFilter();
        item = item.ExcludeUnspecified(currentFilter);
        if (item.RecordMask.All(i => !i))
        {
            return;
        }
        var date = item.BeginTime.Date;
        bool anythingChanged;
        var dayAdded = false;
        using (var lockContext = Synchronization.UpgradeableReadLock(_mapSyncRoot))
        {
            if (!_map.TryGetValue(date, out var day))
            {
                day = new DailyRecords(item, currentFilter, _getCurrentFilter, _acquireDay, AcquireDaysAsync, 
                                       _hasCameraPlayPermissions, _hasLogPlayPermissions);
                // The new day is filled before it is added under the write lock, so readers never
                // see it half built.
                anythingChanged = day.AddArchiveRecordsInfoByStorageItem(item, currentFilter);
                using var writeLock = lockContext.UpgradeToWriteLock();
                _map.Add(date, day);
                dayAdded = true;
            }
            else
            {
                anythingChanged = day.AddArchiveRecordsInfoByStorageItem(item, currentFilter);
            }
        }
        if (dayAdded)
        {
            DaysChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, 
                                                                           new[] {date}));
        }
        if (anythingChanged)
        {
            RecordsChanged?.Invoke(this, new TimeRange(item.BeginTime, item.EndTime));
        }
    }

    /// <summary>Сервер посылает информацию об изменении состояния архива. Обновить записи интересующего дня.
    /// Новые записи берутся из массива, удаления подразумеваются как записи отсутствующие в новом массиве.</summary>
    /// <returns>True - если обновился хоть какой-нибудь фрагмент от самого начала до конца обновленного интервала.</returns>
    public bool UpdateRecordsForADay(DateTime day, IReadOnlyList<StorageItemRecord> items, StorageFilter acquireDayFilter)
    {
        bool dayAdded = false;
        DailyRecords dailyRecords;
        using (Synchronization.WriteLock(_mapSyncRoot))
        {
            if (!_map.TryGetValue(day, out dailyRecords))
            {
                // Throws if items is empty and the day is not cached; the first item seeds the new
                // day.
                dailyRecords = new DailyRecords(items.First(), acquireDayFilter, _getCurrentFilter, _acquireDay, 
                                                AcquireDaysAsync, _hasCameraPlayPermissions, _hasLogPlayPermissions);
                _map.Add(day, dailyRecords);
                dayAdded = true;
            }
        }
        // Runs outside the map lock; DailyRecords is expected to guard its own data.
        var anythingChanged = dailyRecords.UpdateRecords(items, acquireDayFilter);
        if (dayAdded)
        {
            DaysChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                                           new[] { day }));
        }
        if (anythingChanged)
        {
            // The reported range spans from the first item's begin to the last item's end, so
            // items are assumed to be in time order. An empty list cleared the day, so the whole
            // day is reported, as for a changed day of the days list.
            RecordsChanged?.Invoke(this, items.Count > 0
                ? new TimeRange(items.First().BeginTime, items.Last().EndTime)
                : new TimeRange(day, day.AddDays(1).Subtract(TimeSpan.FromSeconds(1))));
            return true;
        }
        return false;
    }

    /// <summary>Определить следующий день относительно заданного.</summary>
    /// <param name="currentDay">Текущий день.</param>
    /// <param name="nextDay">Следующий день или <see cref="DateTime.MinValue"/> если следующего дня с записями нет.</param>
    /// <returns>True - если следующий день с записями существует.</returns>
    public bool TryGetNextDay(DateTime currentDay, out DateTime nextDay)
    {
        currentDay = currentDay.Date;
        using var mapLock = Synchronization.ReadLock(_mapSyncRoot);
        if (_map.Count <= 0)
        {
            nextDay = DateTime.MinValue;
            return false;
        }
        // Days that only have entries hidden by the DaysList summary are skipped, so the result is
        // the next day with visible records.
        var whereToContinue = _map.Keys.SkipWhile(day =>
        {
            if (day <= currentDay)
            {
                return true;
            }
            _map[day].TryGetSummarySnapshot(
                new TimeRange(day, day.Add(new TimeSpan(23, 59, 59))), RecordsDetalization.DaysList, out var days);
            return days.Count == 0;
        });
        nextDay = whereToContinue.FirstOrDefault();
        // MinValue doubles as "not found", which is why the out value is MinValue on failure.
        return nextDay != default(DateTime);
    }

    /// <summary>Определить предыдущий день относительно заданного.</summary>
    /// <param name="currentDay">Текущий день.</param>
    /// <param name="previousDay">Предыдущий день или <see cref="DateTime.MinValue"/> если предыдущего дня с записями нет.</param>
    /// <returns>True - если предыдущий день с записями существует.</returns>
    public bool TryGetPreviousDay(DateTime currentDay, out DateTime previousDay)
    {
        currentDay = currentDay.Date;
        using var mapLock = Synchronization.ReadLock(_mapSyncRoot);
        if (_map.Count <= 0)
        {
            previousDay = DateTime.MinValue;
            return false;
        }
        var whereToContinue = _map.Keys.Reverse().SkipWhile(day =>
        {
            if (day >= currentDay)
            {
                return true;
            }
            _map[day].TryGetSummarySnapshot(
                new TimeRange(day, day.Add(new TimeSpan(23, 59, 59))), RecordsDetalization.DaysList, out var days);
            return days.Count == 0;
        });
        previousDay = whereToContinue.FirstOrDefault();
        return previousDay != default(DateTime);
    }

    /// <summary>Повторить асинхронный запрос информации о диапазонах записей для дня.</summary>
    public void ResetDayTimesReceived(DateTime day)
    {
        // A read lock is enough because only the day object is reset, not the map.
        using (Synchronization.ReadLock(_mapSyncRoot))
        {
            if (_map.TryGetValue(day, out var records))
            {
                records.Reset();
            }
        }
    }

    /// <summary>Повторить запрос дней с записями.</summary>
    public void ResetDaysReceived() 
    {
        // The cached map is kept; the next Get or Update call requests the list again.
        _daysListReceived = false;
    }

    [Conditional("PlayerLog")]
    private static void DebugLog(string message)
    {
    }
}
