/*
 * Builds random gesture reaction events for the demo source. Each call to Create picks one
 * configured reaction entry from the settings. It fills the rest of the event with a random
 * region, confidences and IDs, plus the caller's timestamp.
 */
using TelreRex.Analytics.Core;

namespace TelreRex.Analytics.Sources.RandomDemo;
public class GestureReactionEventGenerator : IRandomEventGenerator
{
    public TimeSpan TimeForEvent { get; set; }

    private readonly RandomThings _random;
    private readonly GestureDetectorSettings _settings;

    public GestureReactionEventGenerator(GestureDetectorSettings settings)
    {
        _random = new RandomThings();
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public AnalyticsEvent Create(DateTime timestamp)
    {
        // The same index feeds both the reaction and the gesture below, so each event keeps the
        // pair that one settings entry holds. Reactions needs at least one entry for the lookup to
        // succeed.
        var choise = _random.RandomPercent(0, _settings.Reactions.Count);

        return new GestureReactionEvent
        {
            Reaction = (ReactionKind)_settings.Reactions[choise].Reaction,
            Gesture = (PersonGesture)_settings.Reactions[choise].Gesture,
            // The remaining per-event fields, including random confidences.
            EventTime = timestamp,
            Region = _random.RandomRect(),
            ID = Guid.NewGuid(),
            GestureConfidence = _random.RandomFloat(0, 1),
            ClassConfidence = _random.RandomFloat(0, 1),
            ClassType = ObjectClassType.Gesture,
            ObjectID = _random.RandomID(),
        };
    }
}
