/*
 * Unknown is listed first, so it is the default zero value.
 */
namespace TelreRex.Analytics.Core
{
    public enum Emotion
    {
        Unknown,

        Neutral,

        Happy,

        Angry,

        Sad,

        Surprise
    }
}
