/*
 * Turns class-counting notifications into high-count alarm events for one condition, plus add and
 * remove reference events that track which notification each channel holds. Run skips calls whose
 * channel groups lack the condition's group and keeps only notifications of the condition's class.
 * For each remaining notification it first replaces the channel's stored one, then asks the
 * subclass CheckEvent whether to alarm. The high checker combines stored notifications from all
 * channels into overlapping time windows and sums their counts. It alarms when the largest sum
 * exceeds the condition value, and reports again only when the count rises. Reset announces
 * removal of every held reference through CheckerReset, then clears the stored state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core.AlarmEvents;

internal abstract class ClassCountingConditionChecker
{
    protected ClassCountingCondition Condition;

    /// <summary>
    /// Holds only the latest notification per channel id; each new one for a channel replaces the
    /// previous.
    /// </summary>
    protected Dictionary<int, NotifyData> NotifyData;

    protected TimeSpan MinHistoryTime { get; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Last alarm reported in the current session; null means none, so the next alarm is reported
    /// whatever its count.
    /// </summary>
    protected AlarmData LastAlarmData;

    protected TimeSpan HistoryTime;

    protected float HistoryTimeCoeff => 5;

    /// <summary>
    /// Raised by Reset with a RemoveRefEvent for every stored channel notification, so subscribers
    /// can release them.
    /// </summary>
    public event EventHandler<IReadOnlyList<InfoEventBase>> CheckerReset;
    
    
    protected ClassCountingConditionChecker(ClassCountingCondition condition)
    {
        Condition = condition;
        // Example: a ReactionTime of 2 s gives 10 s, while 0.5 s gives 2.5 s, which the next line
        // raises to the 5 s floor.
        HistoryTime = Condition.ReactionTime * HistoryTimeCoeff;
        if(HistoryTime < MinHistoryTime) HistoryTime = MinHistoryTime;
        NotifyData = new Dictionary<int, NotifyData>();
    }

    public IReadOnlyList<InfoEventBase> Run(int channelId, IReadOnlyList<ChannelsGroup> channelGroups, List<ClassCountingNotifyEvent> notifyEvents)
    {
        if (!channelGroups.Contains(Condition.Group)) return new List<ClassCountingAlarmEvent>();
        var filteredEvents = SelectData(notifyEvents);
        if (filteredEvents.Count == 0) return new List<ClassCountingAlarmEvent>();
        return ProcessEvents(channelId, filteredEvents);
    }

    protected IReadOnlyList<InfoEventBase> ProcessEvents(int channelId, List<ClassCountingNotifyEvent> filteredEvents)
    {
        List<InfoEventBase> result = new List<InfoEventBase>();
        foreach (var notifyEvent in filteredEvents)
        {
            // The stored data is updated before CheckEvent runs, so the check already sees this
            // notification; its ref events are appended after any alarm events.
            var refEvents = UpdateNotifyData(channelId, notifyEvent);
            var events = CheckEvent(channelId, notifyEvent);
            result.AddRange(events);
            result.AddRange(refEvents);
        }
        return result;
    }
    
    private List<ClassCountingNotifyEvent> SelectData(List<ClassCountingNotifyEvent> notifyEvents)
    {
        return notifyEvents.Where(x => x.ClassType == Condition.ClassType).ToList();
    }

    private List<InfoEventBase> UpdateNotifyData(int channelId, ClassCountingNotifyEvent notifyEvent)
    {
        // If the channel already held a notification, a RemoveRefEvent for it precedes the
        // AddRefEvent for the new one.
        var result = new List<InfoEventBase>();
        //формируем список событий для обработки
        if (NotifyData.ContainsKey(channelId))
            result.Add(new RemoveRefEvent(NotifyData[channelId].Time, channelId, NotifyData[channelId].Id));
        result.Add(new AddRefEvent(notifyEvent.Time,channelId,notifyEvent.ID));
        NotifyData[channelId] = new NotifyData(notifyEvent);
        return result;
    }

    protected abstract IReadOnlyList<InfoEventBase> CheckEvent(int channelId, ClassCountingNotifyEvent notifyEvent);

    protected List<IntersectionInfo> FindEventsIntersections(IEnumerable<NotifyData> curEvents)
    {
        var result = new List<IntersectionInfo>();

        var eventData = new List<EventsStartInfo>();
        // Walking from the newest, each step adds the current notification and counts every one
        // seen so far whose start (Time minus TrackingTime) lies at least ReactionTime before the
        // current Time. Example with ReactionTime 2 s: A at 10 s tracked 5 s (start 5, value 3)
        // and B at 8 s tracked 4 s (start 4, value 2). Step A gives 3 objects; step B gives 5
        // objects with a tracking time of 8 − 5 = 3 s.
        var events = curEvents.OrderByDescending(p => p.Time);
        foreach (var curEvent in events)
        {
            var minTime = curEvent.Time - Condition.ReactionTime;
            var startTime = curEvent.Time - curEvent.TrackingTime;
            eventData.Add(new EventsStartInfo(){Data = curEvent, StartTime = startTime});
            var intEvents = eventData.Where(x => x.StartTime <= minTime).ToList();
            var guids = intEvents.Select(x => x.Data.Id).ToList();
            var objNums = intEvents.Sum(x => x.Data.Value);
            // Max needs at least one match, and the current notification matches itself whenever
            // its TrackingTime is at least ReactionTime.
            var trackingTime = curEvent.Time - intEvents.Max(x => x.StartTime);
            result.Add(new IntersectionInfo() {Guids = guids, ObjNums = objNums, Time = curEvent.Time, TrackingTime = trackingTime});
        }
        return result;
    }

    public Guid GetId()
    {
        return Condition.Id;
    }

    protected int GetLastAlarmObjsNum()
    {
        int lastAlarmObj = 0;
        if (LastAlarmData != null) lastAlarmObj = LastAlarmData.Value;
        return lastAlarmObj;
    }

    public bool UpdateCondition(ClassCountingCondition newCondition)
    {
        // A condition with another Id is refused; HistoryTime keeps the value derived when the
        // checker was built.
        if (Condition.Id != newCondition.Id) return false;
        Condition = newCondition;
        return true;
    }

    public void GroupsChanged(List<Guid> groups)
    {
        // A condition without a group resets on any group change.
        if (Condition.Group?.Id == null)
        {
            Reset();
            return;
        }
        if (groups.Contains(Condition.Group.Id)) Reset();
    }

    public void ClassChanged(Dictionary<ObjectClassType, Guid[]> groups)
    {
        // Resets when the condition's class changed and the condition either has no group or its
        // group is listed for that class.
        if(groups.ContainsKey(Condition.ClassType) && (Condition.Group?.Id == null || groups[Condition.ClassType].Contains(Condition.Group.Id))) Reset();
    }

    public void Reset()
    {
        // The removal events are copied into a list before NotifyData is cleared, so subscribers
        // get one for every channel that was held.
        var refEvents = NotifyData.Select((data => new RemoveRefEvent(data.Value.Time, data.Key, data.Value.Id)));;
        var events = new List<InfoEventBase>(refEvents);
        CheckerReset?.Invoke(this,events);
        NotifyData.Clear();
        LastAlarmData = null;
    }

    protected class EventsStartInfo
    {
        public NotifyData Data;
        public DateTime StartTime;
    }
    protected class IntersectionInfo
    {
        public int ObjNums;
        public DateTime Time;
        public TimeSpan TrackingTime;
        public List<Guid> Guids;
    }
}

internal class ClassCountingConditionHighChecker : ClassCountingConditionChecker
{
    public ClassCountingConditionHighChecker(ClassCountingCondition condition) : base(condition)
    {
        
    }

    protected override IReadOnlyList<InfoEventBase> CheckEvent(int channelId, ClassCountingNotifyEvent notifyEvent)
    {
        var result = new List<InfoEventBase>();
        var alarmEvent = CheckCondition(notifyEvent,channelId);
        UpdateLastAlarm(notifyEvent.Time,ref alarmEvent);
        if (alarmEvent != null)
        {
            result.Add(alarmEvent);
        }

        return result;
    }

    [CanBeNull]
    private ClassCountingAlarmEvent CheckCondition(ClassCountingNotifyEvent notifyEvent, int channelId)
    {
        // Only notifications tracked longer than ReactionTime and with a positive count take part,
        // which also ensures each one matches itself in FindEventsIntersections.
        var historyResults = NotifyData
            .Where(x => x.Value.TrackingTime > Condition.ReactionTime && x.Value.Value > 0).ToList();
        if (historyResults.Any())
        {
            var notifyData = historyResults.Select(x => x.Value);
            var intersectionInfos = FindEventsIntersections(notifyData);
            // Picks the window with the most objects; on a tie the later one in the list wins.
            var intersectionInfo = intersectionInfos.Aggregate((a, b) => a.ObjNums > b.ObjNums ? a : b);
            int objectCount = intersectionInfo.ObjNums;
            // The comparison is strict, so a count equal to Condition.Value does not alarm.
            if (objectCount > Condition.Value)
            {
                var trackingTime = intersectionInfo.TrackingTime;
                var guids = intersectionInfo.Guids;
                return new ClassCountingHighAlarmEvent(Condition, intersectionInfo.Time, notifyEvent, guids, channelId,
                    Condition.ClassType, objectCount, trackingTime);
            }
        }

        return null;
    }

    /// <summary>
    /// A new alarm is passed on only if its count beats the last reported one; otherwise the stored
    /// alarm's time is refreshed and the event is nulled through the ref parameter. With no alarm,
    /// the stored one is forgotten once more than HistoryTime has passed since it, so a later alarm
    /// of any count is reported again.
    /// </summary>
    private void UpdateLastAlarm(DateTime time,[CanBeNull] ref ClassCountingAlarmEvent alarmEvent)
    {
        if (alarmEvent != null)
        {
            int maxSessionvalue = GetLastAlarmObjsNum();
            if (alarmEvent.Value > maxSessionvalue)
            {
                LastAlarmData = new AlarmData(alarmEvent);
            }
            else
            {
                LastAlarmData.Time = alarmEvent.Timestamp;
                alarmEvent = null;
            }
        }
        else
        {
            if (LastAlarmData != null && time - LastAlarmData.Time > HistoryTime)
            {
                LastAlarmData = null;
            }
        }
    }
}

internal class ClassCountingConditionLowChecker : ClassCountingConditionChecker
{
    public ClassCountingConditionLowChecker(ClassCountingCondition condition) : base(condition)
    {

    }

    protected override List<ClassCountingAlarmEvent> CheckEvent(int channelId, ClassCountingNotifyEvent notifyEvent)
    {
        // Never raises alarms; the base class still emits the reference events.
        return new List<ClassCountingAlarmEvent>();
    }
}

/// <summary>
/// Snapshot of the notification kept for one channel.
/// </summary>
internal class NotifyData
{
    public Guid Id { get; }
    public DateTime Time { get; }
    public TimeSpan TrackingTime { get; }
    public int Value { get; }

    public NotifyData(ClassCountingNotifyEvent notifyEvent)
    {
        Id = notifyEvent.ID;
        Time = notifyEvent.Time;
        TrackingTime = notifyEvent.TrackingTime;
        Value = notifyEvent.Value;
    }
}

/// <summary>
/// Mutable copy of the last reported alarm; its Time moves forward while weaker alarms are
/// suppressed.
/// </summary>
internal class AlarmData
{
    public Guid Id { get; set; }
    public DateTime Time { get; set; }
    public TimeSpan TrackingTime { get; set; }
    public int Value { get; set; }

    public AlarmData(ClassCountingAlarmEvent alarmEvent)
    {
        Id = alarmEvent.Id;
        Time = alarmEvent.Timestamp;
        TrackingTime = alarmEvent.TrackingTime;
        Value = alarmEvent.Value;
    }
}
