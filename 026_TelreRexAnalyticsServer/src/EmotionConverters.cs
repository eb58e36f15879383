/*
 * Maps client SDK emotions to the analytics `Emotion` enum. A nullable overload lets a missing
 * emotion stay null instead of becoming `Unknown`.
 */
using System.Runtime.CompilerServices;
using TelreRex.Analytics.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class EmotionConverters
    {
        /// <summary>
        /// Any client value not named here, such as a value added to the client enum later, maps to
        /// `Emotion.Unknown`.
        /// </summary>
        public static Emotion Convert(this Client.SDK.Emotion e) =>
            e switch
            {
                Client.SDK.Emotion.Anger => Emotion.Angry,
                Client.SDK.Emotion.Happiness => Emotion.Happy,
                Client.SDK.Emotion.Neutral => Emotion.Neutral,
                Client.SDK.Emotion.Sadness => Emotion.Sad,
                Client.SDK.Emotion.Surprise => Emotion.Surprise,
                _ => Emotion.Unknown
            };

        /// <summary>
        /// Null stays null, and any value is passed to the non-nullable overload.
        /// </summary>
        public static Emotion? Convert(this Client.SDK.Emotion? e)
        {
            if (!e.HasValue)
            {
                return null;
            }
            
            return e.Value.Convert();
        }
    }
}
