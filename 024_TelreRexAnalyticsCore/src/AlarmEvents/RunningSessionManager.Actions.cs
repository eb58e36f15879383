/*
 * Keeps the in-memory list of running checkpoint sessions, and every read and write holds one
 * lock, so callers on different threads see a consistent list. Lookups return the first match.
 * Queries return a copied list that callers can enumerate after the lock is released, though the
 * session objects in it are the same instances.
 */
namespace TelreRex.Analytics.Core.AlarmEvents;

public class RunningSessionManager
{
    private readonly List<PersonCheckpointSessionEvent> _runningSessions = new List<PersonCheckpointSessionEvent>();
    private readonly Lock _lock = new Lock();
    
    /// <summary>
    /// There is no duplicate check, so adding the same session twice keeps two entries.
    /// </summary>
    public void AddSession(PersonCheckpointSessionEvent session)
    {
        using (_lock.EnterScope())
        {
            _runningSessions.Add(session);
        }
    }

    /// <summary>
    /// Removes only the first entry with this ID; an unknown ID does nothing.
    /// </summary>
    public void RemoveSession(Guid sessionId)
    {
        using (_lock.EnterScope())
        {
            var item = _runningSessions.FirstOrDefault(x => x.ID == sessionId);
            if(item != null)
                _runningSessions.Remove(item);
        }
    }
    
    /// <summary>
    /// Matches on ScheduleID, not the session's own ID, and returns null when no session runs for
    /// it.
    /// </summary>
    public PersonCheckpointSessionEvent? GetRunningSession(Guid conditionId)
    {
        using (_lock.EnterScope())
        {
            return _runningSessions.FirstOrDefault(x => x.ScheduleID == conditionId);
        }
    }
    
    public IReadOnlyList<PersonCheckpointSessionEvent> GetRunningSessions(ChannelMarker channel)
    {
        using (_lock.EnterScope())
        {
            return _runningSessions.Where(x => x.Channel.Equals(channel)).ToList();
        }
    }
    
    public void ClearAllSessions()
    {
        using (_lock.EnterScope())
        {
            _runningSessions.Clear();
        }
    }

    /// <summary>
    /// Clearing and refilling under one lock means no caller ever sees a half-replaced list.
    /// </summary>
    public void InitializeSessions(IEnumerable<PersonCheckpointSessionEvent> sessions)
    {
        using (_lock.EnterScope())
        {
            _runningSessions.Clear();
            _runningSessions.AddRange(sessions);
        }
    }
}
