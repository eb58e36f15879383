/*
 * Opens and closes checkpoint sessions for people on a camera channel, following day-of-week
 * schedules held in a repository. Each schedule's start and end times are shifted by its channel's
 * server offset and turned into FluentScheduler jobs. Those jobs create or end sessions through
 * the repository, keep the in-memory running-session set in step, and raise NewEvent.
 * Initialization restores stored running sessions and closes any that are orphaned or already past
 * their end. A new channel marker also triggers a catch-up check that starts a missed session or
 * ends an overdue one. CheckConditions then turns face identifications on a channel into
 * trace-update requests, one for each session running there.
 */
using System;

using FluentScheduler;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AnalyticsEvent = TelreRex.Analytics.Core.AnalyticsEvent;
using Channel = TelreRex.Analytics.Core.Configuration.Channel;
using TelreRex.Analytics.Core.Helpers;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core.AlarmEvents;

public class PersonCheckpointSessionsManager : IPersonCheckpointSessionManager, IAlarmEventsChecker, IDisposable
{
    #region fields

    /// <summary>
    /// A single-slot semaphore. ConditionsUpdateAsync, EndCheck and EndSessionByConditionIdAsync
    /// wait on it, so a job rebuild and the ending of sessions never overlap.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);
    /// <summary>
    /// Sessions are added here once the repository has stored or returned them and removed once the
    /// repository confirms they ended. CheckConditions and the end jobs read from this set.
    /// </summary>
    private readonly RunningSessionManager _runningSessions = new();


    /// <summary>
    /// Gives the token for repository and time-offset calls across the manager's life; Dispose
    /// disposes it.
    /// </summary>
    private readonly CancellationTokenSource _lifetime = new();
    /// <summary>
    /// Runs ConditionsUpdateAsync through a wrapper built with a four-second delay when the
    /// schedules change, instead of calling it directly from the change event.
    /// </summary>
    private readonly DelayedAwaitableAction _conditionsUpdate;
    /// <summary>
    /// Set only after both initialization steps finish without throwing, so a failed run leaves it
    /// false.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Replaced on every job rebuild. Cancelling the previous one interrupts the pending delays of
    /// jobs that were created with its token.
    /// </summary>
    private CancellationTokenSource _cts;

    #endregion

    #region props

    public event EventHandler<PersonCheckpointCommandSessionEvent> NewEvent;
    /// <summary>
    /// Keyed by channel number; StartCheckAsync looks up the configured channel here by the
    /// marker's Number.
    /// </summary>
    private IReadOnlyDictionary<int, Channel> Channels => ConfigurationManager.Channels;

    private IRepository<PersonCheckpointSchedule> Schedules { get; }
    private IPersonCheckpointRepository PersonCheckpointRepository { get; }

    private IServerTimeOffsetManager TimeOffsetManager { get; }

    private IConfigurationManager ConfigurationManager { get; }

    private IChannelMarkerService MarkerService { get; }

    private ILogger<PersonCheckpointSessionsManager> Logger { get; }

    #endregion


    public PersonCheckpointSessionsManager(IRepository<PersonCheckpointSchedule> personCheckpointConditionsRepository,
        ILogger<PersonCheckpointSessionsManager> logger,
        IPersonCheckpointRepository personCheckpointEventsRepository,
        IChannelMarkerService markerService,
        IServerTimeOffsetManager timeOffsetManager,
        IConfigurationManager configurationManager)
    {
        Schedules = personCheckpointConditionsRepository ?? throw new ArgumentNullException(nameof(personCheckpointConditionsRepository));
        PersonCheckpointRepository = personCheckpointEventsRepository ?? throw new ArgumentNullException(nameof(personCheckpointEventsRepository));
        TimeOffsetManager = timeOffsetManager ?? throw new ArgumentNullException(nameof(timeOffsetManager));
        ConfigurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
        MarkerService = markerService ?? throw new ArgumentNullException(nameof(markerService));
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));


        // Job creation is funneled through _conditionsUpdate so that schedule changes go through
        // the same delayed path.
        _conditionsUpdate = new DelayedAwaitableAction(ConditionsUpdateAsync, TimeSpan.FromSeconds(4));
        // JobManager is FluentScheduler's static scheduler. Later rebuilds call RemoveAllJobs on
        // it, which clears every registered job.
        JobManager.Initialize();
        MarkerService.AddedMarker += MarkerServiceOnAddedMarker;
        Schedules.ItemsChanged += SchedulesOnItemsChanged;
        // The call is not awaited. The constructor returns before the schedules and running
        // sessions are loaded, and any error is only logged.
        InitializeAsync();
    }

    /// <summary>
    /// Runs as an async void event handler. The whole body sits in a try block because an exception
    /// escaping here could not be observed by the caller.
    /// </summary>
    private async void MarkerServiceOnAddedMarker(object sender, string marker)
    {
        try
        {
            var channelMarker = ChannelMarker.Detect(marker);


            // Reads all schedules again on each marker and skips deleted ones, so the check uses
            // the current repository state.
            var schedules = (await Schedules.ReadAllAsync(_lifetime.Token)).Where(x => !x.IsDeleted);
            foreach (var schedule in schedules)
            {
                // Only schedules bound to the channel of the new marker are checked.
                if (!schedule.Channel.Equals(channelMarker))
                {
                    continue;
                }

                // Server time for the schedule's channel. Both the today window and the end
                // comparison below use it.
                var dateVideoServer = await TimeOffsetManager.GetNowWithOffsetAsync(schedule.Channel, _lifetime.Token);
                var channel = schedule.Channel;
                // проверяем, была ли уже сегодня создана сессия
                var createdSessionToday = await PersonCheckpointRepository.FindPersonCheckpointsSessionsAsync(
                    new FindPersonCheckpointSessionsRequest(SessionStatus.All)
                    {
                        Channel = channel.AsString(),
                        Start = dateVideoServer.Date + schedule.Start,
                        End = dateVideoServer.Date + schedule.End,
                        ScheduleId = schedule.Id
                    },
                    _lifetime.Token);


                // если не было создано сессии сегодня, проверяем расписание, если сейчас удовлетворяет условиям, создаем сессию
                if (!createdSessionToday.Any())
                {
                    // Example: server time 09:15 with a schedule from 08:00 to 18:00, no session
                    // found in today's 08:00–18:00 window, and today allowed gives 09:15 > 08:00,
                    // so a session is started. At exactly 08:00 the strict comparison does not
                    // start one.
                    var shouldBeStartNewSession = AcceptToday(schedule) && dateVideoServer.TimeOfDay > schedule.Start;
                    if (shouldBeStartNewSession)
                    {
                        await StartCheckAsync(schedule, _lifetime.Token);
                    }
                }


                // если есть сессия - проверяем время окончания сессии
                var session = GetRunningSession(schedule.Id);

                // если нужно завершить - завершаем
                if (session != null)
                {
                    // Runs after a possible start, so a session started just above is also checked
                    // against its EndTime.
                    var shouldBeEndSession = dateVideoServer >= session.EndTime;
                    if (shouldBeEndSession)
                    {
                        await EndCheck(session.ID, _lifetime.Token);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(MarkerServiceOnAddedMarker)} error: {ex}", ex);
        }
    }

    /// <summary>
    /// Runs once per instance. Schedules are turned into jobs first, then stored sessions are
    /// restored, and the flag is set only after both succeed.
    /// </summary>
    private async void InitializeAsync()
    {
        try
        {
            if (!_initialized)
            {
                await ConditionsUpdateAsync();
                await InitializeRunningSessions();

                _initialized = true;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Ошибка при инициализации PersonCheckpointSessionsManager");
        }
    }

    private IReadOnlyList<PersonCheckpointSessionEvent> GetRunningSessions(ChannelMarker channel)
    {
        return _runningSessions.GetRunningSessions(channel);
    }


    public PersonCheckpointSessionEvent GetRunningSession(Guid conditionId)
    {
        return _runningSessions.GetRunningSession(conditionId);
    }

    /// <summary>
    /// Loads the running sessions kept by the repository, restores those whose schedule is still
    /// active, and ends any whose end time the server clock has already passed.
    /// </summary>
    private async Task InitializeRunningSessions()
    {
        try
        {
            // получаем запущенные сессии
            var runningSessions = await PersonCheckpointRepository.GetRunningSessionsAsync(_lifetime.Token);
            var schedules = await Schedules.ReadAllAsync(_lifetime.Token);

            foreach (var storedSessionEvent in runningSessions)
            {
                // Matches each stored session to its schedule by ScheduleID against every
                // schedule, including deleted ones, so the deletion check below can see them.
                var condition = schedules.FirstOrDefault(x => x.Id == storedSessionEvent.ScheduleID);
                if (condition == null || condition.IsDeleted)
                {
                    // A stored running session whose schedule no longer exists or is marked deleted
                    // is closed rather than restored.
                    await EndCheck(storedSessionEvent.ID, _lifetime.Token);
                    continue;
                }

                // AddSession is called only for sessions whose schedule is present and not
                // deleted.
                _runningSessions.AddSession(storedSessionEvent);
            }


            // для всех расписаний
            var scheduleList = schedules.Where(x => !x.IsDeleted);
            foreach (var schedule in scheduleList)
            {
                var dateVideoServer = await TimeOffsetManager.GetNowWithOffsetAsync(schedule.Channel, _lifetime.Token);

                //если есть
                var session = GetRunningSession(schedule.Id);

                // если нужно завершить - завершаем
                if (session != null)
                {
                    // Example: a session with EndTime 18:00 and a channel server time of 18:05 is
                    // ended right away. At 17:59 it stays running and is left for its end job.
                    var shouldBeEndSession = dateVideoServer >= session.EndTime;
                    if (shouldBeEndSession)
                    {
                        await EndCheck(session.ID, _lifetime.Token);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(ConditionsUpdateAsync)} error: {ex}", ex);
        }
    }

    /// <summary>
    /// Tests today's weekday against the schedule's DaysOfWeek flags. Example: flags Monday|Friday
    /// on a Friday match the Friday check and return true. Flags with no bits set never match.
    /// </summary>
    private static bool AcceptToday(PersonCheckpointSchedule pcc)
    {
        // Uses the local machine clock, not the channel's server time that the callers compare
        // against.
        var day = DateTime.Now.DayOfWeek;
        var acceptable = pcc.DaysOfWeek;

        if ((acceptable & DaysOfWeek.Sunday) != 0 && day == DayOfWeek.Sunday)
            return true;

        if ((acceptable & DaysOfWeek.Monday) != 0 && day == DayOfWeek.Monday)
            return true;

        if ((acceptable & DaysOfWeek.Tuesday) != 0 && day == DayOfWeek.Tuesday)
            return true;

        if ((acceptable & DaysOfWeek.Wednesday) != 0 && day == DayOfWeek.Wednesday)
            return true;

        if ((acceptable & DaysOfWeek.Thursday) != 0 && day == DayOfWeek.Thursday)
            return true;

        if ((acceptable & DaysOfWeek.Friday) != 0 && day == DayOfWeek.Friday)
            return true;

        if ((acceptable & DaysOfWeek.Saturday) != 0 && day == DayOfWeek.Saturday)
            return true;

        return false;
    }


    /// <summary>
    /// Does nothing when the id is null or the repository finds no event. Otherwise it raises a
    /// modify event that wraps the stored checkpoint event.
    /// </summary>
    public async Task CreateModifyEventAsync(Guid? checkpointEventId, CancellationToken cancellationToken)
    {
        if (!checkpointEventId.HasValue)
            return;

        var checkpointEvent = await PersonCheckpointRepository.GetPersonCheckpointEventAsync(checkpointEventId.Value, cancellationToken);

        if (checkpointEvent == null)
            return;

        NewEvent?.Invoke(this, new ModifyPersonCheckpointEvent(checkpointEvent)); 
    }

    /// <summary>
    /// Every repository change, whatever the operation, leads to a full job rebuild.
    /// </summary>
    private void SchedulesOnItemsChanged(EntityOperation _)
    {
        _conditionsUpdate.Invoke();
    }


    /// <summary>
    /// Rebuilds every scheduled job from the current schedules while holding the semaphore.
    /// </summary>
    private async Task ConditionsUpdateAsync()
    {
        try
        {
            await _semaphore.WaitAsync(_lifetime.Token);

            // Cancelling the previous token stops jobs of the earlier generation that are still
            // waiting out their seconds delay.
            if (_cts != null)
            {
                await _cts.CancelAsync().ConfigureAwait(false);
                _cts.Dispose();
            }

            _cts = new CancellationTokenSource();
            var schedules = await Schedules.ReadAllAsync(_lifetime.Token);
            // Clears the earlier jobs before new ones are added, so a schedule is never registered
            // twice.
            JobManager.RemoveAllJobs();
            // The offsets of all active schedules are fetched at the same time. Task.WhenAll then
            // pairs each schedule with its offset.
            var scheduleList = schedules.Where(x => !x.IsDeleted).Select(async schedule =>
                new { Schedule = schedule, Offset = await TimeOffsetManager.GetOffsetAsync(schedule.Channel, _lifetime.Token) }).ToList();

            var jobs = await Task.WhenAll(scheduleList).ConfigureAwait(false);
            foreach (var pcc in jobs)
            {
                var offset = pcc.Offset;
                // Only the exact All value takes the daily path. Any other mix of flags gets one
                // weekly job per selected day.
                if (pcc.Schedule.DaysOfWeek == DaysOfWeek.All)
                    AddJobOnWeek(pcc.Schedule, offset);
                else
                    AddJobOnDays(pcc.Schedule, offset);
            }

            // For each deleted schedule, a job runs at once to end any session still open for it.
            foreach (var pcc in schedules.Where(x => x.IsDeleted))
                JobManager.AddJob(new StopConditionAsyncRunJob(EndSessionByConditionIdAsync, pcc.Id, _cts.Token), s => s.ToRunNow());
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(ConditionsUpdateAsync)} error: {ex}", ex);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    #region Jobs

    /// <summary>
    /// FluentScheduler fires only at hour and minute precision, so the seconds part of the time is
    /// applied by each job's delaySeconds. Without a day the job repeats daily; with a day it
    /// repeats weekly on that day.
    /// </summary>
    private static Action<Schedule> CreateSchedule(PersonCheckpointSchedule pcc, TimeSpan time, DayOfWeek? day = null)
    {
        if (!day.HasValue)
        {
            return s => s
                .WithName(pcc.Channel.AsString())
                .ToRunEvery(0)
                .Days()
                .At(time.Hours, time.Minutes);
        }

        return s => s
            .WithName(pcc.Channel.AsString())
            .ToRunEvery(0)
            .Weeks()
            .On(day.Value)
            .At(time.Hours, time.Minutes);
    }

    /// <summary>
    /// Example: a converted start of 08:30:45 schedules a job at 08:30 that waits 45 s. If now is
    /// 08:30:20, an extra job runs at once with a 45 − 20 = 25 s delay, which covers the current
    /// minute.
    /// </summary>
    private void AddJobOnWeek(PersonCheckpointSchedule pcc, TimeSpan offset)
    {
        var start = pcc.Start.ConvertToSVATime(offset);
        var end = pcc.End.ConvertToSVATime(offset);

        var job = new StartConditionAsyncRunJob(StartCheckAsync, pcc, _cts.Token, delaySeconds: start.Seconds);

        var time = DateTime.Now;
        if (start.Hours == time.Hour && start.Minutes == time.Minute)
        {
            JobManager.AddJob(new StartConditionAsyncRunJob(StartCheckAsync, pcc, _cts.Token, delaySeconds: start.Seconds - time.Second), s => s.ToRunNow());
        }

        JobManager.AddJob(job, CreateSchedule(pcc, start));

        // Does the same catch-up as for the start, here for the end time when the current minute
        // equals it.
        if (end.Hours == time.Hour && end.Minutes == time.Minute)
        {
            JobManager.AddJob(new StopConditionAsyncRunJob(EndSessionByConditionIdAsync, pcc.Id, _cts.Token,
                delaySeconds: end.Seconds - time.Second), s => s.ToRunNow());
        }

        var endJob = new StopConditionAsyncRunJob(EndSessionByConditionIdAsync, pcc.Id, _cts.Token, delaySeconds: end.Seconds);
        JobManager.AddJob(endJob, CreateSchedule(pcc, end));
    }

    /// <summary>
    /// Calls AddJobOnDay once for each of the seven weekdays; each call adds jobs only if that
    /// day's flag is set.
    /// </summary>
    private void AddJobOnDays(PersonCheckpointSchedule pcc, TimeSpan offset)
    {
        AddJobOnDay(pcc, DaysOfWeek.Sunday, DayOfWeek.Sunday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Monday, DayOfWeek.Monday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Tuesday, DayOfWeek.Tuesday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Wednesday, DayOfWeek.Wednesday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Thursday, DayOfWeek.Thursday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Friday, DayOfWeek.Friday, offset);
        AddJobOnDay(pcc, DaysOfWeek.Saturday, DayOfWeek.Saturday, offset);
    }

    /// <summary>
    /// Adds a weekly start job and a weekly end job for one selected day. These jobs take
    /// _lifetime.Token, so cancelling _cts during a rebuild does not interrupt their delays, while
    /// RemoveAllJobs still unregisters them.
    /// </summary>
    private void AddJobOnDay(PersonCheckpointSchedule pcc, DaysOfWeek dayFlag, DayOfWeek day, TimeSpan offset)
    {
        if ((pcc.DaysOfWeek & dayFlag) != 0)
        {
            var start = pcc.Start.ConvertToSVATime(offset);
            var end = pcc.End.ConvertToSVATime(offset);

            var job = new StartConditionAsyncRunJob(StartCheckAsync, pcc, _lifetime.Token, delaySeconds: start.Seconds);
            JobManager.AddJob(job, CreateSchedule(pcc, start, day));

            var endJob = new StopConditionAsyncRunJob(EndSessionByConditionIdAsync, pcc.Id, _lifetime.Token, delaySeconds: end.Seconds);
            JobManager.AddJob(endJob, CreateSchedule(pcc, end, day));
        }
    }

    #endregion

    #region Job methods

    /// <summary>
    /// Creates sessions in the repository for the schedule and starts tracking each returned
    /// session.
    /// </summary>
    private async Task StartCheckAsync(PersonCheckpointSchedule schedule, CancellationToken cancellationToken)
    {
        var markerChannel = schedule.Channel;
        // Indexing the dictionary throws KeyNotFoundException if the channel number is not
        // configured. Any such error passes to the caller.
        var configChannel = Channels[markerChannel.Number];

        var service = MarkerService.Markers.FirstOrDefault(x => x.Equals(schedule.Channel));

        // A missing marker only produces a warning, and the session is still created.
        if (service == null)
        {
            Logger.LogWarning($"На канал {configChannel.Name} нет активных маркеров!");
        }

        var dateVideoServer = await TimeOffsetManager.GetNowWithOffsetAsync(schedule.Channel, _lifetime.Token);

        var request = new CreatePersonCheckpointEventRequest(dateVideoServer)
        {
            Channel = schedule.Channel.ToString(),
            CheckpointGroupIds = schedule.PersonGroupIds,
            EqualityPercent = schedule.EqualityPercent,
            EventType = schedule.EventType,
            ClosingTime = schedule.ClosingTime,
            ExtraTime = schedule.ExtraTime,
            Schedule = schedule,
            ScheduleId = schedule.Id,
            WaitingTime = schedule.WaitingTime
        };
        // The sessions are tracked in memory only after the repository has created them, so trace
        // updates always refer to a stored session.
        foreach (var sessionEvent in await PersonCheckpointRepository.CreateSessionAsync(request, cancellationToken))
        {
            _runningSessions.AddSession(sessionEvent);
            NewEvent?.Invoke(this, new StartSessionEvent(sessionEvent));
        }
    }

    /// <summary>
    /// Waits on the semaphore and ends a session by its id, logging any failure. It must not be
    /// called while the semaphore is already held, or it would wait on itself.
    /// </summary>
    private async Task EndCheck(Guid sessionId, CancellationToken cancellationToken)
    {
        try
        {
            await _semaphore.WaitAsync(cancellationToken);
            await EndSession(sessionId, cancellationToken);
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(EndCheck)} error: {ex}", ex);
        }
        finally
        {
            _semaphore.Release();
        }
    }
    
    /// <summary>
    /// Releases the semaphore only if the wait succeeded, so a cancelled wait does not give back a
    /// slot it never took.
    /// </summary>
    private async Task EndSessionByConditionIdAsync(Guid conditionId, CancellationToken cancellationToken)
    {
        var acquired = false;
        try
        {
            await _semaphore.WaitAsync(cancellationToken);
            acquired = true;
            // Finds the running session by schedule id. If no session is running for it, nothing
            // happens.
            var session = GetRunningSession(conditionId);
            if (session != null)
                await EndSession(session.ID, cancellationToken);
        }
        catch (Exception ex)
        {
            Logger.LogError($"{nameof(EndSessionByConditionIdAsync)} error: {ex}", ex);
        }
        finally
        {
            if (acquired)
                _semaphore.Release();
        }
    }

    /// <summary>
    /// The in-memory set and the event change only when the repository reports success, so a failed
    /// end leaves the session tracked. Callers hold the semaphore.
    /// </summary>
    private async Task EndSession(Guid sessionId, CancellationToken cancellationToken)
    {
        var success = await PersonCheckpointRepository.EndSessionAsync(sessionId, cancellationToken);
        if (success)
        {
            _runningSessions.RemoveSession(sessionId);
            NewEvent?.Invoke(this, new EndSessionEvent(sessionId));
        }
    }

    /// <summary>
    /// The FluentScheduler job for a session start. It waits delaySeconds, then calls the start
    /// delegate with the captured schedule.
    /// </summary>
    private class StartConditionAsyncRunJob : IAsyncJob
    {
        private readonly Func<PersonCheckpointSchedule, CancellationToken, Task> _startCheckAsync;
        private readonly PersonCheckpointSchedule _pcc;
        private readonly CancellationToken _cancellationToken;
        private readonly int _delaySeconds;

        public StartConditionAsyncRunJob(Func<PersonCheckpointSchedule, CancellationToken, Task> startCheckAsync, PersonCheckpointSchedule pcc,
            CancellationToken cancellationToken,
            int delaySeconds = 0)
        {
            _cancellationToken = cancellationToken;
            _delaySeconds = delaySeconds;
            _startCheckAsync = startCheckAsync ?? throw new ArgumentNullException(nameof(startCheckAsync));
            _pcc = pcc ?? throw new ArgumentNullException(nameof(pcc));
        }

        #region Implementation of IJob

        public async Task ExecuteAsync()
        {
            try
            {
                // A zero delay skips the wait. Math.Abs turns a negative catch-up delay into a
                // positive one, so −5 waits 5 s.
                if (_delaySeconds != 0)
                    await Task.Delay(Math.Abs(_delaySeconds * 1000), _cancellationToken);

                await _startCheckAsync(_pcc, _cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
        }

        #endregion
    }

    /// <summary>
    /// The FluentScheduler job for a session end. It waits delaySeconds, then calls the end
    /// delegate with the captured id.
    /// </summary>
    private class StopConditionAsyncRunJob : IAsyncJob
    {
        private readonly Func<Guid, CancellationToken, Task> _stopCheckAsync;
        private readonly Guid _id;
        private readonly CancellationToken _cancellationToken;
        private readonly int _delaySeconds;

        public StopConditionAsyncRunJob(Func<Guid, CancellationToken, Task> stopCheckAsync, Guid id, CancellationToken cancellationToken,
            int delaySeconds = 0)
        {
            _id = id;
            _cancellationToken = cancellationToken;
            _delaySeconds = delaySeconds;
            _stopCheckAsync = stopCheckAsync ?? throw new ArgumentNullException(nameof(stopCheckAsync));
        }

        #region Implementation of IJob

        /// <summary>
        /// Cancellation during the delay or the call is swallowed, so a superseded job ends
        /// silently. Other exceptions still propagate.
        /// </summary>
        public async Task ExecuteAsync()
        {
            try
            {
                if (_delaySeconds != 0)
                    await Task.Delay(Math.Abs(_delaySeconds * 1000), _cancellationToken);

                await _stopCheckAsync(_id, _cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
        }

        #endregion
    }

    #endregion

    #region Operation with analytic events

    /// <summary>
    /// Returns one ModifyTracePersonCheckpointRequest for each pair of face-identified event and
    /// session running on the channel. Non-face events are ignored. Example: two face events while
    /// three sessions run give six requests. channelsGroups is not used here.
    /// </summary>
    public IReadOnlyList<InfoEventBase> CheckConditions(IReadOnlyList<AnalyticsEvent> events, Lazy<IReadOnlyList<ChannelsGroup>> channelsGroups, int channelID)
    {
        if (events.Count == 0)
            return Array.Empty<InfoEventBase>();

        List<ModifyTracePersonCheckpointRequest> faceEvents = new List<ModifyTracePersonCheckpointRequest>();
        foreach (var faceIdentifiedEvent in events.OfType<FaceIdentifiedEvent>())
        {
            // The channel marker and its running sessions are looked up inside the loop, once per
            // face event.
            var marker = MarkerService.GetMarker(channelID);
            var sessions = GetRunningSessions(marker);
            if (sessions.Any())
            {
              // Each request keeps the face event's time, the person's PersistentID as PersonId
              // and its ObjectID as TraceId, and is tied to one session.
              faceEvents.AddRange(sessions.Select(x => new ModifyTracePersonCheckpointRequest(faceIdentifiedEvent.EventTime, channelID)
                {
                    PersonId = faceIdentifiedEvent.PersistentID,
                    SessionId = x.ID,
                    TraceId = faceIdentifiedEvent.ObjectID,
                    ChangeTime = faceIdentifiedEvent.EventTime,
                }));
                
            }
        }

        return faceEvents;
    }

    #endregion

    /// <summary>
    /// Unsubscribes from both events first so that no handler can start new work. Then it clears
    /// every job and the tracked sessions and disposes the token sources and the delayed action.
    /// </summary>
    public void Dispose()
    {
        Schedules.ItemsChanged -= SchedulesOnItemsChanged;
        MarkerService.AddedMarker -= MarkerServiceOnAddedMarker;
        // Because JobManager is static, this also removes jobs that any other code has registered
        // with it.
        JobManager.RemoveAllJobs();
        _runningSessions.ClearAllSessions();

        _lifetime?.Dispose();
        _conditionsUpdate?.Dispose();

        _cts?.Dispose();
    }
}
