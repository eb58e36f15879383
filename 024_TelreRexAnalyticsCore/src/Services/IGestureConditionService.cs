namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Matches a channel's gestures with the faces identified near them against the gesture
/// conditions, yielding an event per match.
/// </summary>
public interface IGestureConditionService
{
    Task<IReadOnlyList<GestureConditionEvent>> ProcessAsync(int channelId,
        IReadOnlyList<GestureReactionEvent> gestureReactionEvents,
        IReadOnlyList<FaceIdentifiedEvent> faceIdentifiedEvents,
        CancellationToken cancellationToken);
}
