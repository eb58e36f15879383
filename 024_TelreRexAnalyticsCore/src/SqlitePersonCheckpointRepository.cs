using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using static TelreRex.Analytics.Core.SqliteCommands;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// The person-checkpoint sessions in the SQLite event store, with the persons seen in each.
    /// </summary>
    public sealed class SqlitePersonCheckpointRepository : IPersonCheckpointRepository
    {
        private readonly string _connectionString;

        public SqlitePersonCheckpointRepository(string connectionString)
        {
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));
            using var db = Open();
            Command(db, "CREATE TABLE IF NOT EXISTS checkpoint_sessions (id TEXT PRIMARY KEY, schedule_id TEXT NOT NULL, channel TEXT NOT NULL, " +
                        "start_time TEXT NOT NULL, end_time TEXT NOT NULL, status INTEGER NOT NULL)").ExecuteNonQuery();
            Command(db, "CREATE TABLE IF NOT EXISTS checkpoint_events (id TEXT PRIMARY KEY, session_id TEXT NOT NULL, trace_id TEXT NOT NULL, " +
                        "person_id TEXT NOT NULL, description TEXT, reason INTEGER NOT NULL, recognition_time TEXT NOT NULL, last_change TEXT NOT NULL, " +
                        "processed INTEGER NOT NULL, UNIQUE (session_id, person_id))").ExecuteNonQuery();
        }

        /// <summary>
        /// A session runs from its start to the schedule's end on the same day, or on the next day
        /// for a schedule that ends before it starts.
        /// </summary>
        public async Task<IReadOnlyList<PersonCheckpointSessionEvent>> CreateSessionAsync(CreatePersonCheckpointEventRequest request,
            CancellationToken cancellationToken)
        {
            var end = request.StartTime.Date + request.Schedule.End;
            var session = new PersonCheckpointSessionEvent
            {
                ID = Guid.NewGuid(), ScheduleID = request.ScheduleId, Channel = ChannelMarker.Detect(request.Channel), StartTime = request.StartTime,
                EndTime = end < request.StartTime ? end.AddDays(1) : end, Status = SessionStatus.Running,
            };
            await using var db = Open();
            await Command(db, "INSERT INTO checkpoint_sessions (id, schedule_id, channel, start_time, end_time, status) VALUES ($id, $schedule, $channel, $start, $end, $status)",
                    ("$id", session.ID.ToString()), ("$schedule", session.ScheduleID.ToString()), ("$channel", request.Channel),
                    ("$start", Time(session.StartTime)), ("$end", Time(session.EndTime)), ("$status", (int)session.Status))
                .ExecuteNonQueryAsync(cancellationToken);
            return new[] { session };
        }

        /// <summary>
        /// Ends a running session; false when there is none with the id.
        /// </summary>
        public async Task<bool> EndSessionAsync(Guid checkpointId, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return await Command(db, "UPDATE checkpoint_sessions SET status = $processed WHERE id = $id AND status = $running",
                    ("$id", checkpointId.ToString()), ("$processed", (int)SessionStatus.Processed), ("$running", (int)SessionStatus.Running))
                .ExecuteNonQueryAsync(cancellationToken) > 0;
        }

        public Task<IReadOnlyList<PersonCheckpointSessionEvent>> GetRunningSessionsAsync(CancellationToken cancellationToken) =>
            ReadSessionsAsync("status = $status", cancellationToken, ("$status", (int)SessionStatus.Running));

        public async Task<IReadOnlyList<PersonCheckpointSessionEvent>> GetSessionsAsync(GetPersonCheckpointEventRequest request, CancellationToken cancellationToken)
        {
            var sessions = new List<PersonCheckpointSessionEvent>();
            foreach (var id in request.Sessions)
                sessions.AddRange(await ReadSessionsAsync("id = $id", cancellationToken, ("$id", id.ToString())));
            return sessions;
        }

        public async Task<PersonCheckpointSessionEvent> GetPersonCheckpointSessionAsync(Guid id, CancellationToken cancellationToken) =>
            (await ReadSessionsAsync("id = $id", cancellationToken, ("$id", id.ToString()))).FirstOrDefault();

        public async Task<IReadOnlyList<Guid>> FindPersonCheckpointsSessionsAsync(FindPersonCheckpointSessionsRequest request, CancellationToken cancellationToken) =>
            (await ReadSessionsAsync("start_time >= $from AND start_time <= $to", cancellationToken,
                ("$from", Time(request.Start ?? DateTime.MinValue)), ("$to", Time(request.End ?? DateTime.MaxValue))))
            .Where(s => (request.Status == SessionStatus.All || (s.Status & request.Status) != 0)
                        && (request.Channel == null || s.Channel.AsString() == request.Channel)
                        && (request.ScheduleId == null || s.ScheduleID == request.ScheduleId))
            .Select(s => s.ID).ToArray();

        /// <summary>
        /// Counts the person as seen in the session; the first trace that showed them is kept.
        /// </summary>
        public async Task RecordTraceAsync(ModifyTracePersonCheckpointRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            await Command(db, "INSERT OR IGNORE INTO checkpoint_events (id, session_id, trace_id, person_id, reason, recognition_time, last_change, processed) " +
                              "VALUES ($id, $session, $trace, $person, 0, $time, $time, 0)",
                    ("$id", Guid.NewGuid().ToString()), ("$session", request.SessionId.ToString()), ("$trace", request.TraceId.ToString()),
                    ("$person", request.PersonId.ToString()), ("$time", Time(request.ChangeTime)))
                .ExecuteNonQueryAsync(cancellationToken);
        }

        public async Task<bool> ModifyEventAsync(ModifyPersonCheckpointEventRequest request, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return await Command(db, "UPDATE checkpoint_events SET description = $description, reason = $reason, last_change = $time, processed = 1 WHERE id = $id",
                    ("$id", request.EventId.ToString()), ("$description", request.Description), ("$reason", (int)request.AbsenceReason),
                    ("$time", Time(request.ChangeTime)))
                .ExecuteNonQueryAsync(cancellationToken) > 0;
        }

        public async Task<PersonCheckpointEvent> GetPersonCheckpointEventAsync(Guid checkpointEventId, CancellationToken cancellationToken)
        {
            await using var db = Open();
            return (await ReadEventsAsync(db, "id = $id", cancellationToken, ("$id", checkpointEventId.ToString()))).FirstOrDefault();
        }

        private async Task<IReadOnlyList<PersonCheckpointSessionEvent>> ReadSessionsAsync(string where, CancellationToken cancellationToken,
            params (string, object)[] parameters)
        {
            await using var db = Open();
            var sessions = new List<(Guid Id, Guid Schedule, string Channel, DateTime Start, DateTime End, SessionStatus Status)>();
            await using (var reader = await Command(db, "SELECT id, schedule_id, channel, start_time, end_time, status FROM checkpoint_sessions WHERE " + where,
                             parameters).ExecuteReaderAsync(cancellationToken))
                while (await reader.ReadAsync(cancellationToken))
                    sessions.Add((Guid.Parse(reader.GetString(0)), Guid.Parse(reader.GetString(1)), reader.GetString(2), ReadTime(reader.GetString(3)),
                        ReadTime(reader.GetString(4)), (SessionStatus)reader.GetInt32(5)));
            var result = new List<PersonCheckpointSessionEvent>();
            foreach (var s in sessions)
                result.Add(new PersonCheckpointSessionEvent
                {
                    ID = s.Id, ScheduleID = s.Schedule, Channel = ChannelMarker.Detect(s.Channel), StartTime = s.Start, EndTime = s.End, Status = s.Status,
                    Events = await ReadEventsAsync(db, "session_id = $session", cancellationToken, ("$session", s.Id.ToString())),
                });
            return result;
        }

        private static async Task<IReadOnlyList<PersonCheckpointEvent>> ReadEventsAsync(SqliteConnection db, string where, CancellationToken cancellationToken,
            params (string, object)[] parameters)
        {
            var events = new List<PersonCheckpointEvent>();
            await using var reader = await Command(db, "SELECT id, session_id, trace_id, person_id, description, reason, recognition_time, last_change, processed " +
                                                      "FROM checkpoint_events WHERE " + where, parameters).ExecuteReaderAsync(cancellationToken);
            while (await reader.ReadAsync(cancellationToken))
                events.Add(new PersonCheckpointEvent
                {
                    ID = Guid.Parse(reader.GetString(0)), SessionId = Guid.Parse(reader.GetString(1)), TraceId = Guid.Parse(reader.GetString(2)),
                    PersonId = Guid.Parse(reader.GetString(3)), Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                    AbsenceReason = (SDK.AbsenceReason)reader.GetInt32(5), RecognitionTime = ReadTime(reader.GetString(6)),
                    LastDateChange = ReadTime(reader.GetString(7)), Processed = reader.GetBoolean(8),
                });
            return events;
        }

        private SqliteConnection Open() => SqliteCommands.Open(_connectionString);
    }
}
