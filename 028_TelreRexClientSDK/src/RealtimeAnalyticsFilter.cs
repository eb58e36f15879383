namespace TelreRex.Client.SDK;

/// <summary>
/// What a realtime analytics subscription asks its server for: per channel the event types, the
/// service events, test events, alarms and the events of the given conditions.
/// </summary>
public sealed class RealtimeAnalyticsFilter
{
    public RealtimeAnalyticsFilter(IReadOnlyList<ServerChannelsFilter> channels, WithServiceEventsData eventsData,
        IReadOnlyList<string> conditionIds, IReadOnlyList<string> compoundConditionIds)
    {
        Channels = channels;
        ServiceEventsFilter = new ServiceEventsFilter(eventsData.Parking, eventsData.RepeatedPassage, eventsData.PersonCheckpoint);
        EventPropertiesFilter = new EventPropertiesFilter(eventsData.IncludeTest);
        // Car alarms come from the conditions of licence plate recognition, so they are asked for
        // when plates are.
        AlarmEventsPropertiesFilter = new AlarmEventsPropertiesFilter(eventsData.Alarm, eventsData.Alarm && eventsData.Lpr);
        ConditionsEventsFilter = new ConditionsEventsFilter(conditionIds);
        CompoundEventsFilter = new CompoundEventsFilter(compoundConditionIds);
    }

    public IReadOnlyList<ServerChannelsFilter> Channels { get; }

    public ServiceEventsFilter ServiceEventsFilter { get; }

    public EventPropertiesFilter EventPropertiesFilter { get; }

    public AlarmEventsPropertiesFilter AlarmEventsPropertiesFilter { get; }

    public ConditionsEventsFilter ConditionsEventsFilter { get; }

    public CompoundEventsFilter CompoundEventsFilter { get; }

    /// <summary>
    /// True when the filter asks for nothing: no channel event, service event, alarm or condition.
    /// </summary>
    public bool IsEmpty => Channels.All(channel => channel.Events.Count == 0)
                           && !ServiceEventsFilter.Parking && !ServiceEventsFilter.RepeatedPassage && !ServiceEventsFilter.PersonCheckpoint
                           && !AlarmEventsPropertiesFilter.IncludeAlarmEvents
                           && ConditionsEventsFilter.ConditionGuids.Count == 0
                           && CompoundEventsFilter.ConditionGuids.Count == 0;
}

/// <summary>
/// The event types wanted from one channel (its number on the server).
/// </summary>
public sealed class ServerChannelsFilter(int channelID, IReadOnlyList<Type> events)
{
    public int ChannelID { get; } = channelID;

    public IReadOnlyList<Type> Events { get; } = events;
}

/// <summary>
/// Which kinds of events beyond the channels' own are wanted.
/// </summary>
public sealed class WithServiceEventsData(bool parking, bool repeatedPassage, bool includeTest, bool alarm, bool lpr, bool personCheckpoint)
{
    public bool Parking { get; } = parking;

    public bool RepeatedPassage { get; } = repeatedPassage;

    public bool IncludeTest { get; } = includeTest;

    public bool Alarm { get; } = alarm;

    public bool Lpr { get; } = lpr;

    public bool PersonCheckpoint { get; } = personCheckpoint;
}

public sealed class ServiceEventsFilter(bool parking, bool repeatedPassage, bool personCheckpoint)
{
    public bool Parking { get; } = parking;

    public bool RepeatedPassage { get; } = repeatedPassage;

    public bool PersonCheckpoint { get; } = personCheckpoint;
}

public sealed class EventPropertiesFilter(bool includeTest)
{
    public bool IncludeTest { get; } = includeTest;
}

public sealed class AlarmEventsPropertiesFilter(bool includeAlarmEvents, bool includeCarAlarmEvents)
{
    public bool IncludeAlarmEvents { get; } = includeAlarmEvents;

    public bool IncludeCarAlarmEvents { get; } = includeCarAlarmEvents;
}

public sealed class ConditionsEventsFilter(IReadOnlyList<string> conditionGuids)
{
    public IReadOnlyList<string> ConditionGuids { get; } = conditionGuids;
}

public sealed class CompoundEventsFilter(IReadOnlyList<string> conditionGuids)
{
    public IReadOnlyList<string> ConditionGuids { get; } = conditionGuids;
}
