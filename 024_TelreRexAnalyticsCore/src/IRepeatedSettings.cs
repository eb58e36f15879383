/*
 * Declares a settable repeat switch and a repeat interval counted in seconds.
 */
namespace TelreRex.Analytics.Core;

public interface IRepeatedSettings
{
    bool IsEventRepeat { get; set; }

    int EventRepeatSec { get; set; }
}
