/*
 * Lets a settings type expose a repeat switch and the repeat interval, which EventRepeatSec holds
 * as an int.
 */
namespace TelreRex.Analytics.SDK
{
    public interface IRepeatedSettings
    {
        bool IsEventRepeat { get; set; }
        int EventRepeatSec { get; set; }
    }
}
