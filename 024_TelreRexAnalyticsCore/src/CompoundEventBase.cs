/*
 * Base for events built from an alarm condition plus the channel groups it triggered. Both are
 * fixed at construction and not checked for null.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.Core;

public abstract class CompoundEventBase
{
    protected CompoundEventBase(AlarmConditionDescription alarmCondition, IReadOnlyList<ChannelsGroup> triggeredChannelsGroups)
    {
        AlarmCondition = alarmCondition;
        TriggeredChannelsGroups = triggeredChannelsGroups;
    }

    public AlarmConditionDescription AlarmCondition { get; }

    public IReadOnlyList<ChannelsGroup> TriggeredChannelsGroups { get; }
}
