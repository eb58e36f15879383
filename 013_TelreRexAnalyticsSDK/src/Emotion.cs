/*
 * Facial emotion with explicit values 0 to 7. Unknown is 0, so an unset value reads as Unknown.
 */
using Newtonsoft.Json;
using TelreRex.Analytics.SDK.JsonConverters;

namespace TelreRex.Analytics.SDK
{
    [JsonConverter(typeof(TolerantEnumConverter))]
    public enum Emotion
    {
        Unknown = 0,
        Neutral = 1,
        Happy = 2,
        Angry = 3,
        Sad = 4,
        Surprise = 5,
        Scared = 6,
        Disgusted = 7,
    }
}
