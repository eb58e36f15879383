/*
 * Caches one day's archive recordings per camera channel, plus a merged summary, and answers
 * record and summary queries for that day. It starts in a day-info state, where only coarse
 * day-list answers can be built from the day's StorageItemRecord masks. Requests for time
 * intervals go through the acquireDay callback, and the pending task is completed when
 * UpdateRecords delivers the items; that call rebuilds the per-channel collections and the summary
 * and switches to real intervals. Add and remove calls patch the cache and raise RecordsChanged
 * with the affected time range. A ReaderWriterLockSlim guards the dictionary, summary and state,
 * while the pending-request task is swapped with Interlocked operations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Utils;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.Archive
{
    internal class DailyRecords
    {
        /// <summary>
        /// Shared empty result, so callers get a non-null list whenever nothing matches.
        /// </summary>
        internal static readonly IReadOnlyList<RecordingInterval> EmptyIntervals = Array.Empty<RecordingInterval>();

        /// <summary>
        /// Keyed by channel index; each entry holds that channel's intervals and flags for which
        /// filter masks the data was fetched under.
        /// </summary>
        private readonly Dictionary<int, CamRecords> _archiveRecords = new Dictionary<int, CamRecords>();

        /// <summary>
        /// Sends the interval request for a date and channel; finishing this call does not complete
        /// the pending task, UpdateRecords does.
        /// </summary>
        private readonly Func<DateTime, int, CancellationToken, Task> _acquireDay;
        /// <summary>
        /// Requests the day list for a channel; used only in the day-info state when the day info
        /// has no bits for that channel.
        /// </summary>
        private readonly Func<int, CancellationToken, Task> _requestDaysAsync;
        /// <summary>
        /// Per-channel play permission, combined with the user's masks by CamsAllowedToPlay.
        /// </summary>
        private readonly Func<int, bool> _hasCameraPlayPermissions;
        private readonly Func<bool> _hasLogPlayPermissions;
        /// <summary>
        /// Read on each query, so permission and mask checks follow the user's current filter
        /// rather than _dayFilter.
        /// </summary>
        private readonly Func<StorageFilter> _getCurrentFilter;

        /// <summary>
        /// UpdateRecords moves this to UseRealIntervals; UpdateDayInfoAndFilter can move it back
        /// when the new filter is not covered.
        /// </summary>
        private State _state = State.UseDayInfo;
        private StorageItemRecord _dayInfo;
        /// <summary>
        /// Filter in effect when the cached data was fetched; compared against newer filters to
        /// decide whether the cache still answers them.
        /// </summary>
        private StorageFilter _dayFilter;
        /// <summary>
        /// Union of intervals across filtered channels, served by summary queries in the
        /// real-intervals state.
        /// </summary>
        private ArchiveRecordsCollection _summary = new ArchiveRecordsCollection();
        /// <summary>
        /// Non-null while an interval request is in flight; every concurrent caller awaits this one
        /// task.
        /// </summary>
        private TaskCompletionSource<int> _dayListTask;
        /// <summary>
        /// Registration on the token of the caller that started the pending request; disposed when
        /// that request ends.
        /// </summary>
        private CancellationTokenRegistration _dayListCancellationRegistration;

        public DailyRecords(StorageItemRecord dayInfo, StorageFilter dayFilter, Func<StorageFilter> getCurrentFilter,
            Func<DateTime, int, CancellationToken, Task> acquireDay, Func<int, CancellationToken, Task> requestDaysAsync,
            Func<int, bool> hasCameraPlayPermissions, Func<bool> hasLogPlayPermissions)
        {
            _dayInfo = dayInfo;
            _dayFilter = dayFilter;
            _getCurrentFilter = getCurrentFilter;
            _acquireDay = acquireDay;
            _requestDaysAsync = requestDaysAsync;
            _hasCameraPlayPermissions = hasCameraPlayPermissions;
            _hasLogPlayPermissions = hasLogPlayPermissions;

            // Date is fixed from the first day info; later day-info updates do not change it, and
            // removals from other dates are rejected against it.
            Date = dayInfo.BeginTime.Date;
        }

        private ReaderWriterLockSlim SyncRoot { get; } = new ReaderWriterLockSlim();

        public event EventHandler<TimeRange> RecordsChanged;
        public DateTime Date { get; }

        /// <summary>
        /// True only after real intervals are loaded and every channel collection is empty; with no
        /// channels cached, All over an empty set is true, so the day counts as empty.
        /// </summary>
        public bool IsEmpty => _state == State.UseRealIntervals && AreRecordsEmpty;
        private bool AreRecordsEmpty
        {
            get
            {
                using (Synchronization.ReadLock(SyncRoot))
                {
                    return _archiveRecords.Values.All(item => item.Records.Count == 0);
                }
            }
        }


        /// <summary>
        /// Returns false and changes nothing when the camera masks are equal, even if other masks
        /// differ. When the old filter covers the new one, the summary is rebuilt from cached
        /// channels and the state is kept. Otherwise the state drops to day info, so the next
        /// interval query triggers a new request. Returns true once day info and filter are
        /// replaced.
        /// </summary>
        internal bool UpdateDayInfoAndFilter(StorageItemRecord dayInfo, StorageFilter filter)
        {
            if (_dayFilter.CameraMask.Equals(filter.CameraMask))
            {
                return false;
            }

            using (Synchronization.WriteLock(SyncRoot))
            {
                // Old filter as record filter, new as current: true only when the old filter has
                // at least as many channels, sets every flag the new one asks for, and has an
                // equal MiscMask.
                if (_dayFilter.IsOverlapped(filter))
                {
                    _summary = BuildSummaryFromCams(filter);
                }
                else
                {
                    _state = State.UseDayInfo;
                }

                _dayInfo = dayInfo;
                _dayFilter = filter;
            }

            return true;
        }

        /// <summary>
        /// Runs under the write lock. Only channels set in CameraMask that have cached data are
        /// merged; channels set only in motion, alarm or analytics masks are left out. Example:
        /// mask [true,false,true] with channels 0 and 1 cached gives a summary of channel 0 alone.
        /// </summary>
        private ArchiveRecordsCollection BuildSummaryFromCams(StorageFilter filter)
        {
            var summary = new ArchiveRecordsCollection();
            int camCount = filter.CameraMask.Count;
            for (int i = 0; i < camCount; i++)
            {
                if (!filter.CameraMask[i] || !_archiveRecords.TryGetValue(i, out var camRecords))
                {
                    continue;
                }

                foreach (var interval in camRecords.Records)
                {
                    summary.AddInterval(interval);
                }
            }

            return summary;
        }

        /// <summary>
        /// Starts the request without awaiting it and returns what is cached at this moment; data
        /// arriving later is reported through RecordsChanged.
        /// </summary>
        public bool TryGetRecordsSnapshot(int channelID, TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records)
        {
            _ = RequestRecordsAsync(channelID, detalization, CancellationToken.None);

            return TryGetRecordsSnapshotInternal(channelID, range, detalization, out records);
        }

        /// <summary>
        /// The internal result flag is ignored, so a channel with nothing to answer from yields
        /// EmptyIntervals.
        /// </summary>
        public async Task<IReadOnlyList<RecordingInterval>> GetRecordsAsync(int channelID, TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken)
        {
            await RequestRecordsAsync(channelID, detalization, cancellationToken);
            TryGetRecordsSnapshotInternal(channelID, range, detalization, out var records);
            return records;
        }

        /// <summary>
        /// First check returns false when no permitted camera or analytics channel, and no log, was
        /// part of the filter the data was fetched under, so nothing loaded can answer. Second
        /// check returns true with an empty list when the day's masks show none of them recorded,
        /// so the day is known to be empty. Otherwise it triggers a request and returns the current
        /// summary.
        /// </summary>
        public bool TryGetSummarySnapshot(TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records)
        {
            StorageFilter userFilter = _getCurrentFilter();
            var effectiveCameras = CamsAllowedToPlay(userFilter.CameraMask);
            var effectiveAnalytics = CamsAllowedToPlay(userFilter.AnalyticsMask);
            var userIsQueryingLog = (userFilter.MiscMask & MiscMask.Log) != 0 && _hasLogPlayPermissions();
            var alreadyHaveLog = userIsQueryingLog && (_dayFilter.MiscMask & MiscMask.Log) != 0;
            if (!effectiveCameras.And(_dayFilter.CameraMask).Any(item => item) && //если камеры нет,
                !effectiveAnalytics.And(_dayFilter.AnalyticsMask).Any(item => item) && //и аналитики нет,
                !alreadyHaveLog) //И журналов нет - сам бог велел выдать 0 записей.
            {
                records = EmptyIntervals;
                return false;
            }

            bool isLogContained = userIsQueryingLog && (_dayInfo.MiscMask & MiscMask.Log) != 0;
            if (!effectiveCameras.And(_dayInfo.RecordMask).Any(item => item) && //если камеры нет,
                !effectiveAnalytics.And(_dayInfo.RecordMask).Any(item => item) && //и аналитики нет,
                !isLogContained) //И журналов нет - сам бог велел выдать 0 записей.
            {
                records = EmptyIntervals;
                return true;
            }

            // One channel is enough to trigger the shared pending request; the lowest enabled
            // index is used.
            if (effectiveCameras.TryFindEnabled(out int channelID))
            {
                _ = RequestRecordsAsync(channelID, detalization, CancellationToken.None);
            }

            return TryGetSummarySnapshotInternal(range, detalization, out records);
        }

        /// <summary>
        /// Checks cameras only; the log case comes from the fetched filter and the day's MiscMask,
        /// without the user's current MiscMask or log permission.
        /// </summary>
        public async Task<IReadOnlyList<RecordingInterval>> GetSummaryAsync(TimeRange range, RecordsDetalization detalization, CancellationToken cancellationToken)
        {
            StorageFilter storageFilter = _getCurrentFilter();
            var mask = CamsAllowedToPlay(storageFilter.CameraMask);
            // Example: allowed [1,1,0], fetched [0,1,1], recorded [0,1,0] intersect at channel 1,
            // so the query goes ahead.
            var hasRecordIntersection = mask.And(_dayFilter.CameraMask).And(_dayInfo.RecordMask).Any(item => item);
            var hasLogQueryCase = (_dayFilter.MiscMask & _dayInfo.MiscMask) != 0;
            if (!hasRecordIntersection && !hasLogQueryCase)
            {
                return EmptyIntervals;
            }

            //через запрос записей запрашивается упаковка записей в день
            if (mask.TryFindEnabled(out int channelID))
            {
                await RequestRecordsAsync(channelID, detalization, cancellationToken);
            }

            TryGetSummarySnapshotInternal(range, detalization, out var records);
            return records;
        }
        
        /// <summary>
        /// Дополняем список записей архива временными интервалами согласно текущему фильтру
        /// </summary>
        /// <param name="cancellationToken"></param>
        public Task UpdateAsync(CancellationToken cancellationToken)
        {
            using (Synchronization.ReadLock(SyncRoot))
            {
                // Only the real-intervals state refreshes here, and unlike RequestRecordsAsync
                // with detalization it skips the flag-overlap check and always requests.
                if (_state != State.UseRealIntervals ||
                    !(CamsAllowedToPlay(_getCurrentFilter().CameraMask)).TryFindEnabled(out int channelID))
                {
                    return TaskExt.CompletedTask;
                }

                // The request is started while the read lock is held; its body runs up to its
                // first incomplete await before the lock is released.
                return RequestRecordsAsync(channelID, cancellationToken);
            }
        }

        #region from GetRecords

        /// <summary>
        /// In day-info state, TimeIntervals triggers a full request, and DaysList alone completes
        /// at once if the day info has the channel or else requests the day list; neither flag does
        /// nothing. In real-intervals state the detalization is ignored: a cached channel whose
        /// flags cover the current filter needs nothing, anything else is requested again.
        /// </summary>
        private Task RequestRecordsAsync(int channelID, RecordsDetalization detalization, CancellationToken cancellationToken)
        {
            using (Synchronization.ReadLock(SyncRoot))
            {
                switch (_state)
                {
                    case State.UseDayInfo:
                        if ((detalization & RecordsDetalization.TimeIntervals) != 0)
                        {
                            return RequestRecordsAsync(channelID, cancellationToken);
                        }
                        else if ((detalization & RecordsDetalization.DaysList) != 0)
                        {
                            if (_dayInfo.Contains(channelID))
                            {
                                return TaskExt.CompletedTask;
                            }
                            else
                            {
                                return _requestDaysAsync(channelID, cancellationToken);
                            }
                        }

                        break;
                    case State.UseRealIntervals:
                        if (_archiveRecords.TryGetValue(channelID, out var camRecords) &&
                            camRecords.IsOverlapped(_getCurrentFilter(), channelID))
                        {
                            return TaskExt.CompletedTask;
                        }

                        return RequestRecordsAsync(channelID, cancellationToken);
                }
            }

            return TaskExt.CompletedTask;
        }

        /// <summary>
        /// Day-info state answers only DaysList queries, with one interval for the whole item.
        /// Real-intervals state cuts the cached channel to the range, or falls back to day info for
        /// DaysList when the channel is not cached.
        /// </summary>
        private bool TryGetRecordsSnapshotInternal(int channelID, TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records)
        {
            using (Synchronization.ReadLock(SyncRoot))
            {
                switch (_state)
                {
                    case State.UseDayInfo:
                        if ((detalization & RecordsDetalization.DaysList) != 0)
                        {
                            return TryGetRecordsSnapshotFromDayInfo(channelID, out records);
                        }

                        break;
                    case State.UseRealIntervals:
                        if (_archiveRecords.TryGetValue(channelID, out var camRecords))
                        {
                            // The flag passed along says whether fine time intervals were
                            // requested.
                            records = camRecords.Records.GetBetween(range, (detalization & RecordsDetalization.TimeIntervals) != 0);
                            return true;
                        }
                        else if ((detalization & RecordsDetalization.DaysList) != 0)
                        {
                            return TryGetRecordsSnapshotFromDayInfo(channelID, out records);
                        }
                        break;
                }
            }

            records = EmptyIntervals;
            return false;
        }

        /// <summary>
        /// Builds the channel's interval from the day info's record, alarm and motion bits; a
        /// channel with none of them gives no records.
        /// </summary>
        private bool TryGetRecordsSnapshotFromDayInfo(int channelID, out IReadOnlyList<RecordingInterval> records)
        {
            RecordingInterval camInterval = _dayInfo.GetRecordingIntervalForChannel(channelID);
            if (camInterval != RecordingInterval.Empty)
            {
                records = new[] { camInterval };
                return true;
            }

            records = EmptyIntervals;
            return false;
        }

        /// <summary>
        /// Day-info state gives one interval spanning the item when any mask has bits;
        /// real-intervals state always returns true, even when the summary has nothing in range.
        /// </summary>
        private bool TryGetSummarySnapshotInternal(TimeRange range, RecordsDetalization detalization, out IReadOnlyList<RecordingInterval> records)
        {
            using (Synchronization.ReadLock(SyncRoot))
            {
                switch (_state)
                {
                    case State.UseDayInfo:
                        if ((detalization & RecordsDetalization.DaysList) != 0)
                        {
                            RecordingInterval daysRange = _dayInfo.GetRecordingInterval();
                            if (daysRange != RecordingInterval.Empty)
                            {
                                records = new[] { daysRange };
                                return true;
                            }
                        }

                        break;
                    case State.UseRealIntervals:
                        records = _summary.GetBetween(range, (detalization & RecordsDetalization.TimeIntervals) != 0);
                        return true;
                }
            }

            records = EmptyIntervals;
            return false;
        }

        /// <summary>
        /// Only the first caller creates the pending task and sends the request; later callers wait
        /// on that same task until UpdateRecords, a failed send or cancellation completes it.
        /// </summary>
        private async Task RequestRecordsAsync(int channelID, CancellationToken cancellationToken)
        {
            var task = new TaskCompletionSource<int>();
            // Publishes the new task only if none is pending, so exactly one caller goes on to
            // call acquireDay.
            var testTask = Interlocked.CompareExchange(ref _dayListTask, task, null);
            if (testTask != null)
            {
                try
                {
                    // Awaiting the shared task rethrows its exception or cancellation to every
                    // waiter.
                    await testTask.Task.ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    // Another caller's token ended the shared request; start a fresh one.
                    await RequestRecordsAsync(channelID, cancellationToken).ConfigureAwait(false);
                }

                return;
            }

            // Clears the slot only if it still holds this task, so a newer request is not dropped,
            // then cancels all waiters.
            _dayListCancellationRegistration = cancellationToken.Register(() =>
            {
                _dayListCancellationRegistration.Dispose();
                Interlocked.CompareExchange(ref _dayListTask, null, task);
                task.TrySetCanceled();
            });

            try
            {
                await _acquireDay(Date, channelID, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Clearing the slot lets the next caller start a fresh request; current waiters
                // get the same exception.
                Interlocked.CompareExchange(ref _dayListTask, null, task);
                _dayListCancellationRegistration.Dispose();
                task.TrySetException(ex);
                throw;
            }
            // Waits for UpdateRecords or cancellation, not for the send.
            await task.Task.ConfigureAwait(false);
        }
        #endregion

        /// <summary>
        /// Takes the write lock for the update and raises RecordsChanged after releasing it, with
        /// the item's time span.
        /// </summary>
        internal bool AddArchiveRecordsInfoByStorageItem(StorageItemRecord storageItem, StorageFilter filter)
        {
            bool isIntervalsAdded = false;
            using (Synchronization.WriteLock(SyncRoot))
            {
                isIntervalsAdded |= AddArchiveRecordsInfoByStorageItemInternal(storageItem, filter);
            }

            if (isIntervalsAdded)
            {
                RaiseRecordsChanged(new TimeRange(storageItem.BeginTime, storageItem.EndTime));
            }

            return isIntervalsAdded;
        }

        /// <summary>
        /// Runs under the write lock. For each channel the filter mentions in any of its four
        /// masks, it adds the item's per-channel interval to that channel's collection or creates
        /// the collection. It ORs the channel contents into one summary interval.
        /// </summary>
        private bool AddArchiveRecordsInfoByStorageItemInternal(StorageItemRecord storageItem, StorageFilter filter)
        {
            bool isIntervalsAdded = false;

            int camsCount = storageItem.RecordMask.Count;
            RecordingContent summaryContents = RecordingContent.None;
            for (byte i = 0; i < camsCount; i++)
            {
                if (!FilterContainsCamera(filter, i))
                {
                    continue;
                }

                RecordingInterval camInterval = storageItem.GetRecordingIntervalForChannel(i);
                summaryContents |= camInterval.Contents;
                if (_archiveRecords.TryGetValue(i, out var camRecords))
                {
                    // Because isIntervalsAdded accumulates, once any channel has added an
                    // interval, UpdateFlags also runs for later existing channels.
                    isIntervalsAdded |= camRecords.Records.AddInterval(camInterval);
                    if (isIntervalsAdded)
                    {
                        UpdateFlags(camRecords, filter, i);
                    }
                }
                else
                {
                    var column = new ArchiveRecordsCollection(new[] { camInterval });
                    camRecords = new CamRecords
                    {
                        Records = column,
                    };
                    UpdateFlags(camRecords, filter, i);
                    _archiveRecords[i] = camRecords;
                    isIntervalsAdded = true;
                }
            }

            // The summary gets a single interval for the whole item, carrying the union of
            // contents, only when some filtered channel had content.
            if (summaryContents != RecordingContent.None)
            {
                _summary.AddInterval(new RecordingInterval(storageItem.BeginTime, storageItem.EndTime, summaryContents));
            }

            return isIntervalsAdded;
        }

        private static bool FilterContainsCamera(StorageFilter filter, byte channelID)
        {
            return filter.CameraMask[channelID] || filter.MotionMask[channelID] || filter.AlarmMask[channelID] || filter.AnalyticsMask[channelID];
        }

        /// <summary>
        /// Flags are only ever set, so a channel keeps every mask it was fetched under until
        /// UpdateRecords clears the dictionary.
        /// </summary>
        private static void UpdateFlags(CamRecords camRecords, StorageFilter filter, int channelID)
        {
            camRecords.CameraFlag |= filter.CameraMask[channelID];
            camRecords.MotionFlag |= filter.MotionMask[channelID];
            camRecords.AlarmFlag |= filter.AlarmMask[channelID];
            camRecords.AnalyticsFlag |= filter.AnalyticsMask[channelID];
        }

        internal bool RemoveArchiveRecordsInfoByStorageItem(StorageItemRecord storageItem)
        {
            // The whole item span with all contents is removed from every channel, while the
            // summary removal uses only the contents the item's masks show.
            RecordingInterval interval = new RecordingInterval(storageItem.BeginTime, storageItem.EndTime, RecordingContent.All);
            if (Date != interval.BeginTime.Date)
            {
                return false;
            }

            bool isRemoved = false;

            using (Synchronization.WriteLock(SyncRoot))
            {
                foreach (var daily in _archiveRecords.Values)
                {
                    isRemoved |= daily.Records.RemoveInterval(interval);
                }

                _summary.RemoveInterval(storageItem.GetRecordingInterval());
            }

            // The event depends only on channel removals; the summary removal result is not
            // checked.
            if (isRemoved) //если кусок архива одной из камер удалён - перезапрос дня
            {
                RaiseRecordsChanged(new TimeRange(storageItem.BeginTime, storageItem.EndTime));
            }

            return isRemoved;
        }



        /// <summary>
        /// ANDs each bit with the play permission; example: mask [1,1,0] with permission only on
        /// channel 1 gives [0,1,0].
        /// </summary>
        private TelreRexMask CamsAllowedToPlay(TelreRexMask camMask)
        {
            var allowedMask = new bool[camMask.Count];
            for (int i = 0; i < camMask.Count; i++)
            {
                allowedMask[i] = camMask[i] && _hasCameraPlayPermissions(i);
            }

            return new TelreRexMask(allowedMask);
        }

        internal void Reset()
        {
        }

        /// <summary>
        /// Runs the whole replacement under the write lock. It clears the cache, adds every item,
        /// switches to real intervals and completes the pending task after the lock is released.
        /// The event covers the min and max of the items that added intervals. If previous data was
        /// dropped and nothing was added, the range stays DateTime.MaxValue to DateTime.MinValue.
        /// </summary>
        internal bool UpdateRecords(IReadOnlyList<StorageItemRecord> records, StorageFilter filter)
        {
            // Detaching the pending task first means callers arriving during the rebuild start a
            // new request rather than awaiting the one being completed.
            var testTask = Interlocked.Exchange(ref _dayListTask, null);
            if (testTask != null)
            {
                _dayListCancellationRegistration.Dispose();
            }

            IEnumerable<StorageItemRecord> pullUpRecords = PullEndOfDayUp(records);

            bool needRaiseEvent = false;
            var timeMin = DateTime.MaxValue;
            var timeMax = DateTime.MinValue;
            using (Synchronization.WriteLock(SyncRoot))
            {
                if (_archiveRecords.Count > 0)//если имеющиеся записи исчезают
                {
                    needRaiseEvent = true;
                }

                _archiveRecords.Clear();
                _summary.Clear();
                foreach (var item in pullUpRecords)
                {
                    var intervalAdded = AddArchiveRecordsInfoByStorageItemInternal(item, filter);
                    if (intervalAdded)
                    {
                        timeMin= ArchiveRecordsCollection.Min(timeMin, item.BeginTime);
                        timeMax = ArchiveRecordsCollection.Max(timeMax, item.EndTime);
                        needRaiseEvent = true;
                    }
                }

                _state = State.UseRealIntervals;
            }

            testTask?.TrySetResult(0);

            if (needRaiseEvent)
            {
                RaiseRecordsChanged(new TimeRange(timeMin, timeMax));
            }

            return needRaiseEvent;
        }

        /// <summary>
        /// Extends the last item to the last tick of its day when it ends within 5 seconds of
        /// midnight. Example: end 23:59:57 gives an offset of 3 s, so the end becomes
        /// 23:59:59.9999999. An end at exactly midnight has a TimeOfDay of 0 and an offset of 86400
        /// s, so it is left unchanged.
        /// </summary>
        private static IEnumerable<StorageItemRecord> PullEndOfDayUp(IReadOnlyList<StorageItemRecord> records)
        {
            int count = records.Count;
            int lastIndex = count - 1;
            if (lastIndex >= 0)
            {
                var lastItem = records[lastIndex];
                var lastTime = lastItem.EndTime;
                var newOffsetTimespan = TimeSpan.FromDays(1d) - lastTime.TimeOfDay;

                var offsetTotalSeconds = newOffsetTimespan.TotalSeconds;
                if (offsetTotalSeconds <= 5) //5 час. пояса и 2 сек. запас идёт у сервера
                {
                    // 1. Разворачиваем интервал времени до конца дня
                    var timeInterval = new TimeRange(lastItem.BeginTime, lastTime.AddSeconds(offsetTotalSeconds).AddTicks(-1));
                    // 2. Интервал с временем до конца дня - в новый конец архива, плюс соотв. маска записи
                    var timeCorrectedItem = new StorageItemRecord(timeInterval.Start, timeInterval.End,
                        lastItem.AlarmMask, lastItem.MotionMask, lastItem.RecordMask,
                        lastItem.AudioMask, lastItem.MiscMask, lastItem.TimeOffset);
                    // 3. Вариант когда 1 запись за период
                    if (records.Count == 1)
                    {
                        return Enumerable.Repeat(timeCorrectedItem, 1);
                    }
                    // 4. Вариант когда больше 1 записи
                    else
                    {
                        // Union, unlike Concat, drops items that StorageItemRecord equality treats
                        // as duplicates.
                        return records.Take(records.Count - 1).Union(Enumerable.Repeat(timeCorrectedItem, 1));
                    }
                }
            }

            return records;
        }

        private void RaiseRecordsChanged(TimeRange range)
        {
            RecordsChanged?.Invoke(this, range);
        }


        /// <summary>
        /// The four flags record which filter masks this channel's data has been fetched under;
        /// IsOverlapped compares them with the current filter.
        /// </summary>
        internal class CamRecords
        {
            public ArchiveRecordsCollection Records { get; set; }


            public bool CameraFlag { get; set; }
            public bool MotionFlag { get; set; }
            public bool AlarmFlag { get; set; }
            public bool AnalyticsFlag { get; set; }
        }


        private enum State
        {
            UseDayInfo,
            UseRealIntervals
        }


        /// <summary>
        /// Calls are compiled in only when the PlayerLog symbol is defined.
        /// </summary>
        [Conditional("PlayerLog")]
        private static void DebugLog(string message)
        {
        }
    }

    internal static class RecordsExtensions
    {
        /// <summary>
        /// Example: record and motion bits set gives a Record|Motion interval over the item, and no
        /// bits gives RecordingInterval.Empty; analytics and audio are not considered.
        /// </summary>
        internal static RecordingInterval GetRecordingIntervalForChannel(this StorageItemRecord record, int channelID)
        {
            RecordingContent camContents = RecordingContent.None;
            if (record.RecordMask[channelID])
            {
                camContents |= RecordingContent.Record;
            }

            if (record.AlarmMask[channelID])
            {
                camContents |= RecordingContent.Alarm;
            }

            if (record.MotionMask[channelID])
            {
                camContents |= RecordingContent.Motion;
            }

            return camContents == RecordingContent.None ? RecordingInterval.Empty : new RecordingInterval(record.BeginTime, record.EndTime, camContents);
        }

        /// <summary>
        /// Same as the per-channel version, but a content flag is set when its mask has any bit on
        /// any channel.
        /// </summary>
        internal static RecordingInterval GetRecordingInterval(this StorageItemRecord record)
        {
            RecordingContent contents = RecordingContent.None;
            if (!record.RecordMask.IsEmpty)
            {
                contents |= RecordingContent.Record;
            }

            if (!record.AlarmMask.IsEmpty)
            {
                contents |= RecordingContent.Alarm;
            }

            if (!record.MotionMask.IsEmpty)
            {
                contents |= RecordingContent.Motion;
            }

            return contents == RecordingContent.None ? RecordingInterval.Empty : new RecordingInterval(record.BeginTime, record.EndTime, contents);
        }


        /// <summary>
        /// False when the current filter asks for a kind of data this channel's cache was never
        /// fetched with.
        /// </summary>
        internal static bool IsOverlapped(this DailyRecords.CamRecords camRecords, StorageFilter currentFilter, int channelID)
        {
            if (currentFilter.CameraMask[channelID] && !camRecords.CameraFlag)
            {
                return false;
            }

            if (currentFilter.MotionMask[channelID] && !camRecords.MotionFlag)
            {
                return false;
            }

            if (currentFilter.AlarmMask[channelID] && !camRecords.AlarmFlag)
            {
                return false;
            }

            if (currentFilter.AnalyticsMask[channelID] && !camRecords.AnalyticsFlag)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Example: filter1 cameras [1,1] and filter2 [1,0], with other masks and MiscMask equal,
        /// gives true; swapped, it gives false.
        /// </summary>
        internal static bool IsOverlapped(this StorageFilter filter1, StorageFilter filter2)
        {
            if (filter1.CameraMask.Count < filter2.CameraMask.Count)
            {
                return false;
            }

            int count = filter2.CameraMask.Count;
            for (int i = 0; i < count; i++)
            {
                if (!IsOverlapped(filter1, filter2, i))
                {
                    return false;
                }
            }

            return filter1.MiscMask == filter2.MiscMask;
        }

        internal static bool IsOverlapped(this StorageFilter recordFilter, StorageFilter currentFilter, int channelID)
        {
            if (currentFilter.CameraMask[channelID] && !recordFilter.CameraMask[channelID])
            {
                return false;
            }

            if (currentFilter.MotionMask[channelID] && !recordFilter.MotionMask[channelID])
            {
                return false;
            }

            if (currentFilter.AlarmMask[channelID] && !recordFilter.AlarmMask[channelID])
            {
                return false;
            }

            if (currentFilter.AnalyticsMask[channelID] && !recordFilter.AnalyticsMask[channelID])
            {
                return false;
            }

            return true;
        }

        internal static bool Contains(this StorageFilter filter, int channelID)
        {
            return filter.CameraMask[channelID] || filter.MotionMask[channelID] || filter.AlarmMask[channelID] || filter.AnalyticsMask[channelID];
        }
        /// <summary>
        /// Unlike the filter version, analytics and audio bits are ignored.
        /// </summary>
        internal static bool Contains(this StorageItemRecord item, int channelID)
        {
            return item.RecordMask[channelID] || item.MotionMask[channelID] || item.AlarmMask[channelID];
        }

        /// <summary>
        /// Gives the lowest set index, or -1 with false when no bit is set.
        /// </summary>
        internal static bool TryFindEnabled(this TelreRexMask mask, out int channelID)
        {
            channelID = -1;
            for (int i = 0; i < mask.Count; i++)
            {
                if (!mask[i])
                {
                    continue;
                }

                channelID = i;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Shifts times back by TimeOffset seconds, so an offset of 3600 moves 10:00 to 09:00. Mask
        /// bits outside the filter are dropped, and alarm and motion bits are also kept for
        /// channels set in CameraMask.
        /// </summary>
        internal static StorageItemRecord ExcludeUnspecified(this StorageItemRecord item, StorageFilter storageFilter)
        {
            return new StorageItemRecord(item.BeginTime.AddSeconds(-item.TimeOffset), item.EndTime.AddSeconds(-item.TimeOffset),
                item.AlarmMask & (storageFilter.AlarmMask | storageFilter.CameraMask),
                item.MotionMask & (storageFilter.MotionMask | storageFilter.CameraMask),
                item.RecordMask & storageFilter.CameraMask,
                item.AudioMask & storageFilter.AudioMask,
                item.MiscMask & storageFilter.MiscMask,
                item.TimeOffset);
        }
    }
}
