namespace TelreRex.Client.SDK.Events;

/// <summary>
/// A compound condition: a person of PersonGroups showing Gesture on a channel of ChannelGroups
/// for ReactionTime raises a GestureConditionEvent.
/// </summary>
public class GestureCondition : ConditionBase
{
    public GestureCondition(string id, string name, string description,
        IReadOnlyList<ChannelsGroup> channelGroups, IReadOnlyList<GroupList> personGroups,
        PersonGestureClassType gesture, TimeSpan reactionTime, bool isDeleted)
        : base(id, name, description)
    {
        ChannelGroups = channelGroups;
        PersonGroups = personGroups;
        Gesture = gesture;
        ReactionTime = reactionTime;
        IsDeleted = isDeleted;
    }

    public IReadOnlyList<ChannelsGroup> ChannelGroups { get; }

    public IReadOnlyList<GroupList> PersonGroups { get; }

    public PersonGestureClassType Gesture { get; }

    public TimeSpan ReactionTime { get; }
}
