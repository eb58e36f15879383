namespace TelreRex.Client.SDK;

/// <summary>
/// A face's emotion as the face recognition estimates it.
/// </summary>
public enum Emotion
{
    Unknown,
    None,
    Neutral,
    Smile,
    Happiness,
    Sadness,
    Surprise,
    Anger,
    // The client's emotion names (031's EmotionType; FaceEstimationViewModel's Annoyance, which it
    // names "Недовольный" as EmotionType names Angry).
    Happy = Happiness,
    Sad = Sadness,
    Angry = Anger,
    Annoyance = Anger
}
