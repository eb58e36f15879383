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
    Annoyance,
    // The client's emotion names (031's EmotionType).
    Happy = Happiness,
    Sad = Sadness,
    Angry = Anger
}
