/*
 * Holds settings for the repeated-event sabotage detector, with defaults set in the constructor.
 */
namespace TelreRex.Analytics.SDK
{
    public class RcSabotageDetectorSettings : DetectorSettings, IRepeatedSettings
    {
        public RcSabotageDetectorSettings()
        {
            // Kind is a flags value, and the default turns on all three listed kinds at once while
            // IsEventRepeat stays false.
            Kind = SabotageKind.Flash | SabotageKind.Dark | SabotageKind.Unfocus;
            EventRepeatSec = 1;
        }

        public SabotageKind Kind { get; set; }

        public bool IsEventRepeat { get; set; }

        public int EventRepeatSec { get; set; }
    }
}
